using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    public class ChartBandInteractionPane : InteractionPane

    {
        public ChartBandInteractionPane()
            {
                Model = new ChartBandInteractionViewModel { InteractionElement = this };
                ConfigureMenus();
                DataContext = Model;

                //Adjust the position of the tool button to allow for the size of the band heading.
                ToolsBtn.Margin = new System.Windows.Thickness(0, 5, 155, 0);
            }

            private ChartBandInteractionViewModel LocalModel => Model as ChartBandInteractionViewModel;

            /// <summary>
            /// Creates menu options for the drop down tools menu
            /// </summary>
            protected virtual void ConfigureMenus()
            {
                var mi1 = new MenuItem { Header = "Delete band", Command = LocalModel.DeleteCommand };
                PopupMenu.Items.Add(mi1);

                var mi2 = new MenuItem { Header = "Move band up", Command = LocalModel.MoveUpCommand };
                PopupMenu.Items.Add(mi2);

                var mi3 = new MenuItem { Header = "Move band down", Command = LocalModel.MoveDownCommand };
                PopupMenu.Items.Add(mi3);
            }

    }
}
