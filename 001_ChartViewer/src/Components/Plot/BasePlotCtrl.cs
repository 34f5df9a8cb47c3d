/*
 * Turns a data source's series into render elements for one plot and answers layout and legend
 * questions about them. UpdateRenderData is the entry point: it refreshes the unit converter from
 * the source and axis units, copies the manager's last load time, builds one series or all series
 * in the common time range, then resamples. Positions come from two scales: CommonScale for time
 * along x and DependentScale for values up the y axis, and the helpers expect both to be set.
 * Minimum and maximum queries read the prepared elements, so they reflect only the last
 * UpdateRenderData.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ChartViewer.Components.CommonTimeAxis;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Containers;
using CommonElements.UnitOfMeasure.Conversion;
using CommonElements.UnitOfMeasure.Unit;
using EcChartDefinition;
using EcChartDefinition.Resources;

namespace ChartViewer.Components.Plot
{
    /// <summary>
    /// A plot drawn by its band's PlotCanvas: it turns its data source's series into render
    /// elements (unit conversion, thinning) placed by the common time axis and its dependent axis.
    /// </summary>
    public class BasePlotCtrl : FrameworkElement, IPlot
    {
        public BasePlotCtrl()
        {
            // A subclass override of CreateDataHandler runs here, before the subclass's own
            // constructor body.
            CreateDataHandler();
        }

        public string Key { get; set; }
        public string Label { get; set; } = "";
        public IDataSource ValueDataSource { get; set; }
        public IDependentScaleConverter DependentScale { get; set; }
        public ICommonTimeScaleConverter CommonScale { get; set; }
        public PlotCanvas PlotCanvas { get; set; }
        public bool ShowAllSeries { get; set; }
        public bool ShowExtendedData { get; set; }
        public bool EnableThinning { get; set; }
        public ThinningType ThinningType { get; set; }
        public ThinningCalculationMethod ThinningCalcMethod { get; set; }
        public int ThinningFrequency { get; set; } = 1;
        public double ThinningTimeIntervalInHours { get; set; }
        public string ValueRenderFormat { get; set; } = "0.0";
        public ChartVisual SourceDefinition { get; set; }
        /// <summary>
        /// Null when SourceDefinition is not a plot definition.
        /// </summary>
        public EcChartDefinition.Plot.Plot PlotDefinition => SourceDefinition as EcChartDefinition.Plot.Plot;

        /// <summary>
        /// Converts the source's database unit to the unit of the plot's axis.
        /// </summary>
        public UnitConverter SessionUnitConverter { get; private set; }

        public RenderReferenceParams RenderRefParams { get; set; }
        public IRenderElementCollection RenderData { get; set; }

        /// <summary>
        /// Leaves the converter null when either unit is missing, or when GetConverterTo throws;
        /// the exception is swallowed here.
        /// </summary>
        public void SetUnitConverterForAxis(IUnit databaseUnit)
        {
            var axisUnit = DependentScale?.GetAxisUnit();
            try
            {
                SessionUnitConverter = databaseUnit == null || axisUnit == null ? null : databaseUnit.GetConverterTo(axisUnit);
            }
            catch (Exception)
            {
                SessionUnitConverter = null;
            }
        }

        public virtual void SetPlot(EcChartDefinition.Plot.Plot plot)
        {
            SourceDefinition = plot;
            Key = plot.Key;
            EnableThinning = plot.EnableThinning;
            ThinningType = plot.ThinningType;
            ThinningCalcMethod = plot.ThinningCalculationMethod;
            ThinningFrequency = plot.SequentialThinningFrequency;
            ThinningTimeIntervalInHours = plot.ThinningTimeIntervalInHours;
            ShowAllSeries = plot.ShowAllSeries;
            ShowExtendedData = plot.ShowExtendedData;
            ValueRenderFormat = plot.ValueRenderFormat;
            // Any value other than Visible hides the plot but keeps its layout space, and the
            // scrub adorner skips plots that are not Visible.
            Visibility = plot.Visibility == VisibilityType.Visible ? Visibility.Visible : Visibility.Hidden;
        }

        public virtual void RenderPlot(DrawingContext dc, Size canvasSize)
        {
        }

        #region data pipeline

        protected virtual void CreateDataHandler()
        {
            // The null-coalescing assignment keeps a RenderRefParams that is already set, so a
            // subclass can supply its own.
            RenderRefParams ??= new RenderReferenceParams(this);
        }

        /// <summary>
        /// Order matters: the converter and prepare time are refreshed before any series is
        /// prepared, and resampling runs on the freshly built collection.
        /// </summary>
        public virtual void UpdateRenderData()
        {
            SetUnitConverterForAxis(ValueDataSource?.DatabaseUnitOfMeasure);
            if (ValueDataSource?.Manager != null)
                RenderRefParams.CurrentPrepareTime = ValueDataSource.Manager.LastUpdateTime;
            PrepareRenderData();
            ResampleRenderData();
        }

        protected virtual void PrepareRenderData()
        {
            // With no source the method returns before UpdateLastPrepare, so RenderData keeps its
            // previous collection.
            if (ValueDataSource == null)
                return;
            if (ShowAllSeries)
                PrepareMultipleRenderSeries();
            else
                PrepareSingleRenderSeries();
            RenderRefParams.UpdateLastPrepare();
        }

        protected virtual void PrepareSingleRenderSeries()
        {
            var series = ValueDataSource.GetPrimaryDataSeries(GetCommonRange());
            // No primary series also leaves the previous RenderData in place.
            if (series == null)
                return;
            RenderData = new SingleSeriesRenderElementCollection { Series = RenderRefParams.ConvertTupleList(series) };
        }

        protected virtual void PrepareMultipleRenderSeries()
        {
            var collection = new MultiSeriesElementCollection();
            // Each series in the common range is converted and added; PrepareXValData then runs
            // once over the whole collection.
            foreach (var series in ValueDataSource.GetAllDataSeriesForExtent(GetCommonRange()))
                collection.AddSeries(RenderRefParams.ConvertTupleList(series));
            collection.PrepareXValData();
            RenderData = collection;
        }

        protected virtual void ResampleRenderData()
        {
            RenderData?.ResampleData(RenderRefParams);
        }

        protected virtual void PrepareXValData()
        {
            RenderData?.PrepareXValData();
        }

        public double? GetPlotDataMinimum() => GetDataMin();

        public double? GetPlotDataMaximum() => GetDataMax();

        protected virtual double? GetDataMin()
        {
            var elements = RenderData?.AllXPosElements();
            // Null when there is no render data or no elements, so callers can tell an empty plot
            // from a zero minimum. The maximum below follows the same rule.
            return elements == null || elements.Count == 0 ? null : elements.Min(e => e.MinVal);
        }

        protected virtual double? GetDataMax()
        {
            var elements = RenderData?.AllXPosElements();
            return elements == null || elements.Count == 0 ? null : elements.Max(e => e.MaxVal);
        }

        #endregion

        #region specimen (value scrubbing)

        /// <summary>
        /// Scrub lines a plot takes; PlotScrubAdorner sizes the plot's specimen rectangle as this
        /// count times its line height.
        /// </summary>
        public virtual int GetSpecimenElementCount() => 1;

        public virtual void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth, DateTime currentValidityTime,
            double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize)
        {
        }

        public virtual void DrawSpecimenComponent(DrawingContext dc)
        {
        }

        #endregion

        #region helpers

        public DateRange GetCommonRange()
        {
            // The range currently spanned by the common time axis; data sources are queried for
            // this range.
            return new DateRange(CommonScale.ScaleConverterMinimum, CommonScale.ScaleConverterMaximum);
        }

        public double PelsForSecondInterval(int seconds)
        {
            var start = CommonScale.ScaleConverterMinimum;
            // Pixel width of a span of seconds, measured from the start of the time scale. For
            // example, 3600 gives the width of the first hour on screen.
            return CommonScale.ValueToScreenOffset(start.AddSeconds(seconds)) - CommonScale.ValueToScreenOffset(start);
        }

        public bool IsElementInRange(PlotRenderElement element)
        {
            // In climatology mode every element counts as in range. Otherwise both bounds are
            // inclusive.
            return CommonScale.ClimatologyMode ||
                   (element.DisplayTime >= CommonScale.ScaleConverterMinimum && element.DisplayTime <= CommonScale.ScaleConverterMaximum);
        }

        /// <summary>
        /// The canvas y position (from the top) of a value.
        /// </summary>
        public double YPosForValue(double value, double height)
        {
            // Scale offsets grow upward and canvas y grows downward, hence the subtraction. For
            // example, an offset of 50 on a 200-high canvas gives y = 150.
            return height - DependentScale.ValueToScreenOffset(value);
        }

        public string GetLegendTimestampString(DateTime time, bool includeDate)
        {
            // Converted to UTC only when the common axis displays UTC; with no common axis the
            // time is shown as given.
            var shown = CommonScale != null && CommonScale.DisplayUtc ? time.ToUniversalTime() : time;
            // Invariant culture keeps day and month names the same on every machine.
            return shown.ToString(includeDate ? "ddd dd-MMM HH:mm" : "HH:mm", CultureInfo.InvariantCulture);
        }

        public FormattedText GetNormalLegendFormattedText(string text, double fontSize, Brush brush)
        {
            return LegendText(text, fontSize, brush, FontWeights.Normal);
        }

        public FormattedText GetBoldLegendFormattedText(string text, double fontSize, Brush brush)
        {
            return LegendText(text, fontSize, brush, FontWeights.Bold);
        }

        private FormattedText LegendText(string text, double fontSize, Brush brush, FontWeight weight)
        {
            // Uses the canvas's DPI scale when the plot has a canvas, and 1.0 otherwise. Null text
            // is drawn as an empty string.
            var pixelsPerDip = PlotCanvas != null ? VisualTreeHelper.GetDpi(PlotCanvas).PixelsPerDip : 1.0;
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, weight, FontStretches.Normal),
                fontSize, brush, pixelsPerDip);
        }

        #endregion
    }
}
