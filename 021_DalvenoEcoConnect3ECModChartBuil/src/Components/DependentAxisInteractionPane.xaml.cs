/*
 * Sets up the interaction pane for a dependent axis. The constructor creates a
 * DependentAxisInteractionViewModel linked back to this pane and fills the inherited tools popup
 * with delete and move items bound to that model's commands. It then makes the model the data
 * context, so the pane's bindings resolve against it.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    public class DependentAxisInteractionPane : InteractionPane

    {
        public DependentAxisInteractionPane()
            {
                Model = new DependentAxisInteractionViewModel { InteractionElement = this };
                // Must run after Model is assigned, because LocalModel casts Model and would be
                // null before it, so the command lookups would throw.
                ConfigureMenus();
                DataContext = Model;
                //Adjust the tool button location around using the inherited margins
                ToolsBtn.Margin = new System.Windows.Thickness(0, 5, 5, 0);
            }

            private DependentAxisInteractionViewModel LocalModel => Model as DependentAxisInteractionViewModel;

            /// <summary>
            /// Creates menu options for the drop down tools menu
            /// </summary>
            protected virtual void ConfigureMenus()
            {
                var mi1 = new MenuItem { Header = "Delete axis", Command = LocalModel.DeleteCommand };
                PopupMenu.Items.Add(mi1);

                var mi2 = new MenuItem { Header = "Move axis", Command = LocalModel.MoveCommand };
                PopupMenu.Items.Add(mi2);

            }

    }
}
