/*
 * Builds the interaction pane for a plot. The constructor creates a PlotInteractionViewModel
 * pointing back at this pane and adds four tools-menu items bound to its delete, move and
 * plimsoll-line commands. It then uses the model as the data context, moves the tools button and
 * insets the hit-test border from the right.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    public class PlotInteractionPane : InteractionPane

    {
        public PlotInteractionPane()
            {
                Model = new PlotInteractionViewModel { InteractionElement = this };
                // Must follow the Model assignment, since LocalModel would otherwise be null and
                // every command lookup would throw.
                ConfigureMenus();
                DataContext = Model;

                //Adjust the tool button location around using the inherited margins
                ToolsBtn.Margin = new System.Windows.Thickness(0, 5, 5, 0);
                // Leaves a 60-unit strip on the right that the hit-test border does not cover.
                HitTestBorder.Margin = new System.Windows.Thickness(0, 0, 60, 0);


            }

            public PlotInteractionViewModel LocalModel => Model as PlotInteractionViewModel;

            /// <summary>
            /// Creates menu options for the drop down tools menu
            /// </summary>
            private void ConfigureMenus()
            {
                var mi1 = new MenuItem {Header = "Delete plot", Command = LocalModel.DeleteCommand};
                PopupMenu.Items.Add(mi1);

                var mi2 = new MenuItem { Header = "Move plot", Command = LocalModel.MoveCommand };
                PopupMenu.Items.Add(mi2);

                var mi3 = new MenuItem { Header = "Send to PlimsolLines", Command = LocalModel.SendToPlimsollCommand };
                PopupMenu.Items.Add(mi3);

                var mi4 = new MenuItem { Header = "Return to Normal Line", Command = LocalModel.SendFromPlimsollCommand };
                PopupMenu.Items.Add(mi4);
            }
    }
}
