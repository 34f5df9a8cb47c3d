/*
 * Code-behind that gives each interaction pane its own InteractionPaneViewModel, used as the
 * DataContext, and passes mouse enter, leave, click and tools-button events straight to that
 * model. Owning controls reach the model through the Model property to set flags and the proxy
 * element.
 */
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    /// <summary>
    /// Interaction logic for InteractionPane.xaml
    /// </summary>
    public partial class InteractionPane : UserControl
    {
        public InteractionPane()
        {
            InitializeComponent();
            // The view model keeps a back reference to this control through InteractionElement.
            Model = new ViewModel.InteractionPaneViewModel() { InteractionElement = this };
            DataContext = Model;
        }

        public InteractionPaneViewModel Model { get; set; }

        private void HandleMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Model.MouseEnter();
        }

        private void HandleMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Model.MouseLeave();
        }

        private void OnMouseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Model.MouseClick();
        }

        private void ToolsClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            Model.ToolsClick();
        }
    }
}
