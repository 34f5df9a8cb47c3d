/*
 * Code-behind for the visual chart editor. It sets up a fixed axis layout at construction, then
 * rebuilds its content through EditorLayoutAssembler whenever the editor view model raises
 * ModelUpdated. Model must be assigned before Loaded fires. Loading binds it as the DataContext,
 * subscribes and does a first build, and unloading detaches the handler.
 */
using Dalveno.EcoConnect3.ECModChartBuilder.Components;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.EditorView
{
    public partial class VisualEditor : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VisualEditor()
        {
            InitializeComponent();
            Loaded += OnPageLoaded;
            Unloaded += OnPageUnloaded;
            // This runs after InitializeComponent because it sets the named columns and the axis
            // proxy, which exist only after that call.
            ConfigureCoreLayout();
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
            HandleModelUpdated(sender, e);
        }

        void HandleModelUpdated(object sender, EventArgs e)
        {
            // A new assembler is created on every update and given this control to fill.
            var lm = new EditorLayoutAssembler(this);
            lm.Load();
        }

        private void ConfigureCoreLayout()
        {
            //Static sizes for dependent axis appear to be required... 
            ColLInner.Width = new GridLength(ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl.DefaultAxisWidth);
            ColLOuter.Width = new GridLength(ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl.DefaultAxisWidth);
            ColRInner.Width = new GridLength(ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl.DefaultAxisWidth);
            ColROuter.Width = new GridLength(ChartViewer.Components.DependentAxis.BaseDependentAxisCtrl.DefaultAxisWidth);

            // The common time axis shows local time from 12 hours before to 48 hours after
            // construction. For example, an editor built at 10:00 spans 22:00 the day before to
            // 10:00 two days later.
            var now = DateTime.Now;
            CommonAxisProxy.TimeAxis.DisplayUtc = false;
            CommonAxisProxy.TimeAxis.MinDateLocal = now.AddHours(-12);
            CommonAxisProxy.TimeAxis.MaxDateLocal = now.AddHours(48);
        }
    }
}
