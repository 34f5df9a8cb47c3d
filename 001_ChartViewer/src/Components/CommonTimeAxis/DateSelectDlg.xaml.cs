/*
 * Modal dialog over a view model the caller owns, which becomes the Selector element's data
 * context. OK sets DialogResult to true, which closes the window so ShowDialog returns true and
 * the caller can read back the edited dates.
 */
using System.Windows;
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;

namespace ChartViewer.Components.CommonTimeAxis
{
    /// <summary>
    /// Interaction logic for DateSelectDlg.xaml
    /// </summary>
    public partial class DateSelectDlg : Window
    {
        private DateRangeSelectorViewModel _viewModel;
        public DateSelectDlg(DateRangeSelectorViewModel viewModel)
        {
            this.InitializeComponent();
            _viewModel = viewModel;
            Selector.DataContext = _viewModel;
        }
        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
