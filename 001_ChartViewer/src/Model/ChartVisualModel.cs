/*
 * Holds the parts of one chart and drives its data loading. InitialLoadData first widens the axis
 * extent to cover every source's available data, then loads the visible range; the handlers that
 * change the range (selector drag, default range, chosen dates) each set the axis dates and the
 * default-viewport flags, then call LoadViewport. LoadViewport loads data for the axis range,
 * updates the plots, redraws the axes and raises UpdatedCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ChartViewer.Components;
using ChartViewer.Components.CommonTimeAxis;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Components.Plot;
using ChartViewer.Containers;
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using EcChartDefinition;
using Microsoft.Practices.ServiceLocation;

namespace ChartViewer.Model
{
    /// <summary>
    /// The assembled chart: its definition, data sources, common time axis, bands, axes and plots.
    /// Loads the data for the viewport and redraws the plots when the viewport changes.
    /// </summary>
    public class ChartVisualModel
    {
        public BandedChart ChartDefinition { get; set; }
        public string XmlSource { get; set; }
        public bool IsFixedViewport { get; set; }
        public ChartToolsViewModel ToolsViewModel { get; set; } = new ChartToolsViewModel();
        public DataSourcesManager DataSourcesManager { get; set; }
        public InteractiveCommonXTimeAxis CommonAxis { get; set; }
        public BandLayout CommonAxisBand { get; set; }
        public List<BandLayout> BandLayouts { get; } = new List<BandLayout>();
        public List<PlotCanvas> AllPlotCanvases { get; } = new List<PlotCanvas>();
        public List<IPlot> AllPlots { get; } = new List<IPlot>();
        public List<BaseDependentAxisCtrl> AllDependentAxes { get; } = new List<BaseDependentAxisCtrl>();
        public List<PlotKeyModel> PlotKeys { get; } = new List<PlotKeyModel>();
        public bool HasLeftInnerAxis { get; set; }
        public bool HasLeftOuterAxis { get; set; }
        public bool HasRightInnerAxis { get; set; }
        public bool HasRightOuterAxis { get; set; }

        /// <summary>
        /// Raised when the data of a new viewport has been loaded and drawn.
        /// </summary>
        public event EventHandler UpdatedCompleted;

        public async Task InitialLoadData()
        {
            // Extents come first so the date dialog's limits cover all available data from the
            // start.
            SetDataExtentLimits();
            await LoadViewport();
        }

        /// <summary>
        /// Lets the common axis follow its range selector while the selector is dragged.
        /// </summary>
        public void MapTimeSelectorChangeEvent()
        {
            CommonAxis?.MapSelectorChangedEventToExtents();
        }

        public async void CommonAxisDateSelectionChanged(object sender, DateViewportChangedEventArgs e)
        {
            // A fixed viewport ignores selector changes: no flag is cleared and nothing reloads.
            if (IsFixedViewport)
                return;
            // A range the user picked is no longer the default, so both the manager's and the
            // axis's flags are cleared before loading.
            DataSourcesManager.IsDefaultViewPort = false;
            CommonAxis.DefaultRangeSet = false;
            await LoadViewport();
        }

        public async void CommonAxisSetDefaultRange(object sender, RoutedEventArgs e)
        {
            // The default range may come from two different sources, the start of one and the end
            // of another; if either is missing, nothing changes.
            var start = DataSourcesManager.ViewportStartInitialisingDataSource?.InitialDefaultExtentLocal;
            var end = DataSourcesManager.ViewportEndInitialisingDataSource?.InitialDefaultExtentLocal;
            if (start == null || end == null)
                return;
            CommonAxis.MinDateLocal = start.Start;
            CommonAxis.MaxDateLocal = end.End;
            CommonAxis.DefaultRangeSet = true;
            DataSourcesManager.IsDefaultViewPort = true;
            if (CommonAxis.IsSelectorVisible)
                CommonAxis.ResyncThumbPosition();
            await LoadViewport();
        }

        /// <summary>
        /// Asks the user for a date range and shows it.
        /// </summary>
        public async void BeginSelectSpecificDateRange(object sender, RoutedEventArgs e)
        {
            if (CommonAxis == null || CommonAxis.ClimatologyMode)
                return;
            var selector = new DateRangeSelectorViewModel
            {
                MinDate = CommonAxis.ExtentMinLocal,
                MaxDate = CommonAxis.ExtentMaxLocal,
                StartDate = CommonAxis.MinDateLocal,
                EndDate = CommonAxis.MaxDateLocal
            };
            var dlg = new DateSelectDlg(selector) { Owner = Application.Current?.MainWindow };
            // A cancelled dialog, a missing date or an end not after the start leaves the range as
            // it was; equal dates count as invalid.
            if (dlg.ShowDialog() != true || selector.StartDate == null || selector.EndDate == null
                || selector.EndDate <= selector.StartDate)
                return;
            CommonAxis.MinDateLocal = selector.StartDate.Value;
            CommonAxis.MaxDateLocal = selector.EndDate.Value;
            CommonAxis.DefaultRangeSet = false;
            DataSourcesManager.IsDefaultViewPort = false;
            if (CommonAxis.IsSelectorVisible)
                CommonAxis.ResyncThumbPosition();
            await LoadViewport();
        }

        private void SetDataExtentLimits()
        {
            if (CommonAxis == null)
                return;
            var extents = DataSourcesManager.DataSources.Select(d => d.GetDataSourceAvailabilityExtent())
                .Where(r => r != null).ToList();
            // Appending the axis's own dates keeps each list non-empty, so Min and Max never run
            // on an empty sequence, and the extent always covers the current range. Example:
            // sources spanning 1–10 Jan and 5–20 Jan with the axis on 3–8 Jan give an extent of
            // 1–20 Jan.
            var min = extents.Select(r => r.Start).Append(CommonAxis.MinDateLocal).Min();
            var max = extents.Select(r => r.End).Append(CommonAxis.MaxDateLocal).Max();
            CommonAxis.ExtentMinLocal = min;
            CommonAxis.ExtentMaxLocal = max;
        }

        private async Task LoadViewport()
        {
            if (CommonAxis == null || DataSourcesManager == null)
                return;
            // The wait ring is sized from the canvas (its height less 10), so only a canvas already laid out shows it.
            foreach (var canvas in AllPlotCanvases.Where(c => c.ActualHeight >= 10))
                canvas.ShowWaitControl();
            try
            {
                // The range loaded is the axis's current local dates, as set by whichever handler
                // called this.
                await DataSourcesManager.LoadData(new DateRange(CommonAxis.MinDateLocal, CommonAxis.MaxDateLocal));

                // The axes scale to their plots' data, so the plots take up the new data before the axes redraw.
                foreach (var plot in AllPlots.OfType<BasePlotCtrl>())
                    plot.UpdateRenderData();
            }
            catch (Exception ex)
            {
                // A failure is logged and not rethrown, so the axes are still redrawn and
                // UpdatedCompleted still raised afterwards.
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error loading chart data.");
            }
            finally
            {
                // Every canvas is told to hide, including those too small to have shown the ring,
                // and this runs even when loading fails.
                foreach (var canvas in AllPlotCanvases)
                    canvas.HideWaitControl();
            }

            // The axes are only invalidated here; WPF redraws them on its next render pass.
            foreach (var axis in AllDependentAxes)
                axis.InvalidateVisual();
            CommonAxis.InvalidateVisual();
            UpdatedCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
