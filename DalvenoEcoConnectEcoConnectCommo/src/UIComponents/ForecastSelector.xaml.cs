/*
 * Lists the forecast runs of the view model's product and lets the user pick one; the hosting
 * dialog reads the choice from the view model. Listing starts as soon as the control is made.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;

namespace Dalveno.EcoConnect.EcoConnectCommonComponents.UIComponents
{
    public partial class ForecastSelector : UserControl
    {
        public ForecastSelector(ForecastSelectorViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            _ = viewModel.LoadForecastsAsync();
        }
    }
}
