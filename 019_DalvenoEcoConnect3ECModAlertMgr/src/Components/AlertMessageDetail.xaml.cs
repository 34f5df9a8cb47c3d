/*
 * Shows the detail chart of the alert event selected on the home screen, with a way back.
 */
using System.Windows;
using Dalveno.EcoConnect3.ECModAlertMgr.ViewModel;

namespace Dalveno.EcoConnect3.ECModAlertMgr.Components
{
    public partial class AlertMessageDetail
    {
        public AlertMessageDetail()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            var alertEvent = (DataContext as AlertManagerViewModel)?.SelectedAlertEvent;
            if (alertEvent == null) return;
            var viewModel = new AlertDetailChartViewerViewModel();
            ChartView.SetViewModel(viewModel);
            await viewModel.LoadEventData(alertEvent.EventId);
        }
    }
}
