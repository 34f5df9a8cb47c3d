/*
 * Shows one alert event: its message, detection time and the chart the view model builds from the
 * event's conditions. Each time the view model reports a chart definition, a chart viewer is built
 * from its XML; on error the message is shown instead.
 */
using System;
using ChartViewer;
using Dalveno.EcoConnect3.ECModAlertMgr.ViewModel;

namespace Dalveno.EcoConnect3.ECModAlertMgr.Viewer
{
    public partial class AlertDetailChartView
    {
        private AlertDetailChartViewerViewModel _viewModel;

        public AlertDetailChartView()
        {
            InitializeComponent();
        }

        public void SetViewModel(AlertDetailChartViewerViewModel viewModel)
        {
            if (_viewModel != null)
                _viewModel.ChartSpecUpdated -= OnChartSpecUpdated;
            _viewModel = viewModel;
            DataContext = viewModel;
            viewModel.ChartSpecUpdated += OnChartSpecUpdated;
        }

        private void OnChartSpecUpdated(object sender, EventArgs e)
        {
            ChartPresenter.Children.Clear();
            if (_viewModel.HasError || string.IsNullOrEmpty(_viewModel.ChartSpecXml))
                return;
            ChartPresenter.Children.Add(new ChartContainer
            {
                OverrideTemplate = _viewModel.ChartSpecXml,
                AutoRefreshEnabled = false
            });
        }
    }
}
