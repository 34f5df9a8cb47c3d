/*
 * Code-behind for a preview pane that rebuilds a chart from the editor view model's current XML
 * each time the model reports an update. Model must be set before the control loads. Loading binds
 * it as the DataContext, subscribes to ModelUpdated and renders once right away, and unloading
 * unsubscribes so the view stops reacting.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.EditorView
{
    public partial class PreviewFrame : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PreviewFrame()
        {
            InitializeComponent();
            this.Loaded += OnPageLoaded;
            this.Unloaded += OnPageUnloaded;
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            if (Model != null)
                Model.ModelUpdated -= HandleModelUpdated;
        }

        /// <summary>
        /// Get ViewModel
        /// </summary>
        public ViewModel.EditorViewModel Model { get; set; }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            DataContext = Model;
            Model.ModelUpdated += HandleModelUpdated;
            HandleModelUpdated(sender,e);
        }

        void HandleModelUpdated(object sender, EventArgs e)
        {
            LoadChart();
        }

        private void LoadChart()
        {
            try
            {
                // The old chart is cleared first, so empty or whitespace XML leaves the preview
                // blank.
                ChartPresenter.Children.Clear();
                string xmlText = Model?.CurrentXml;
                if (string.IsNullOrWhiteSpace(xmlText))
                    return;
                // A new ChartContainer is built from the XML on every update instead of changing
                // an existing one.
                var wrapper = new ChartViewer.ChartContainer
                {
                    OverrideTemplate = xmlText
                };
                ChartPresenter.Children.Add(wrapper);
            }
            catch (Exception)
            {

            }

        }
    }
}
