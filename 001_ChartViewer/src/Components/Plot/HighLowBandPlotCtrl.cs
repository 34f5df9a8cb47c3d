/*
 * Draws a band chart: a required high and low series with the area between them shaded, plus
 * optional median, outer high and outer low series, and a legend row for each series present.
 * SetPlot copies colours, styles and labels from a HighLowBandPlot definition. RenderPlot sets up
 * the render parameters, calls UpdateRenderData, which loads every series over one common range
 * and resamples it, and then walks the high series, joining each point to the previous one with
 * filled quads and lines. RenderSpecimen measures the legend and caches its text and row positions
 * in private fields. DrawSpecimenComponent draws from those fields, so it does nothing useful
 * until RenderSpecimen has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices;
using System.Windows;
using System.Windows.Media;
using EcChartDefinition.Axis;
using EcChartDefinition.Plot;

namespace ChartViewer.Components.Plot;

/// <summary>
/// Plot control to display high-low-band plot.
/// </summary>
public class HighLowBandPlotCtrl : BaseNumericPlotCtrl
{
    #region properties

    /// <summary>
    /// The high and low sources are required by preparation and SetPlot; the median and outer
    /// sources are optional and each is skipped wherever it is null.
    /// </summary>
    public IDataSource HiValDataSource { get; set;}
    public IDataSource LoValDataSource { get; set; }
    public IDataSource MedianDataSource { get; set; }
    public IDataSource OuterHighDataSource { get; set; }
    public IDataSource OuterLowDataSource { get; set; }

    /// <summary>
    /// Each label is used as the prefix of that series' legend row, followed by ": " and either a
    /// value or a dash placeholder.
    /// </summary>
    public string HiLabel { get; set; } = "";
    public string LoLabel { get; set; } = "";
    public string MedianLabel { get; set; } = "";
    public string OuterHighLabel { get; set; } = "";
    public string OuterLowLabel { get; set; } = "";


    /// <summary>
    /// These defaults apply until SetPlot replaces them with colours from the plot definition.
    /// </summary>
    public Brush HiLineBrush { get; set; } = Brushes.White;
    public LineStyleType HiLineStyle { get; set; }
    public double HiLineThickness { get; set; } = 1;


    public Brush LoLineBrush { get; set; } = Brushes.White;
    public LineStyleType LoLineStyle { get; set; }
    public double LoLineThickness { get; set; } = 1;        
    /// <summary>
    /// Median and outer lines default to a transparent brush, so they draw nothing visible until
    /// SetPlot assigns a colour.
    /// </summary>
    public Brush MedianLineBrush { get; set; } = Brushes.Transparent;
    public double MedianLineThickness { get; set; } = 1;
    public LineStyleType MedianLineStyle { get; set; }
    public Brush OuterHighLineBrush { get; set; } = Brushes.Transparent;
    public double OuterHighLineThickness { get; set; } = 1;
    public LineStyleType OuterHighLineStyle { get; set; }
    public Brush OuterLowLineBrush { get; set; } = Brushes.Transparent;
    public double OuterLowLineThickness { get; set; } = 1;
    public LineStyleType OuterLowLineStyle { get; set; }
    /// <summary>
    /// ShadeBrush fills between high and low. The inner brushes split that band at the median. The
    /// outer brushes fill between high and outer high, and between low and outer low.
    /// </summary>
    public Brush ShadeBrush { get; set; } = Brushes.White;
    public Brush InnerHighBrush { get; set; } = Brushes.Transparent;
    public Brush InnerLowBrush { get; set; } = Brushes.Transparent;

    public Brush OuterHighBrush { get; set; } = Brushes.Transparent;
    public Brush OuterLowBrush { get; set; } = Brushes.Transparent;

    /// <summary>
    /// Copied into UseAccumulation of all five render parameter objects at the start of each
    /// RenderPlot.
    /// </summary>
    public bool AccumulateValues { get; set; }
    #endregion

    #region constructors
    public HighLowBandPlotCtrl() : base()
    {
        // RenderRefParams is the base-class field that HiRenderRefParams aliases, so the high
        // series goes through the base machinery while the others get their own objects.
        RenderRefParams = new(this);
        LoRenderRefParams = new(this);
        MedianRenderRefParams = new(this);
        OuterHiRenderRefParams = new(this);
        OuterLowRenderRefParams = new(this);
    }

    #endregion

    #region protected attributes

    /// <summary>
    /// Each non-high series keeps its own reference parameters and element collection, parallel to
    /// the base pair that holds the high series.
    /// </summary>
    protected RenderReferenceParams LoRenderRefParams;
    protected IRenderElementCollection LoRenderData;

    protected RenderReferenceParams MedianRenderRefParams;
    protected IRenderElementCollection MedianRenderData;

    protected RenderReferenceParams OuterHiRenderRefParams;
    protected IRenderElementCollection OuterHighRenderData;

    protected RenderReferenceParams OuterLowRenderRefParams;
    protected IRenderElementCollection OuterLowRenderData;

    /// <summary>
    /// Alias of the base parameters so the high series can be named alongside the low, median and
    /// outer series.
    /// </summary>
    protected RenderReferenceParams HiRenderRefParams
    {
        get { return base.RenderRefParams; }
    }
    protected IRenderElementCollection HiRenderData
    {
        get { return base.RenderData; }
    }
    #endregion

    #region private attributes
    /// <summary>
    /// Legend text built by RenderSpecimen and read by DrawSpecimenComponent; all five must be set
    /// before anything is drawn.
    /// </summary>
    private FormattedText _hiLabelText;
    private FormattedText _loLabelText;
    private FormattedText _medianLabelText;
    private FormattedText _outerHiLabelText;
    private FormattedText _outerLoLabelText;
    /// <summary>
    /// Top-left of the first legend text row; RenderSpecimen resets it and DrawSpecimenComponent
    /// moves its Y down one row per label.
    /// </summary>
    private Point _textPoint;
    /// <summary>
    /// Start and end points of the five legend sample lines, one row per possible series.
    /// </summary>
    private List<Point> _lineStartPoints = new List<Point>(5);
    private List<Point> _lineEndPoints = new List<Point>(5);

    #endregion

    #region protected methods
    /// <summary>
    /// Returns null when the high series is absent or empty. Otherwise returns the smallest MinVal
    /// across the high series and every non-empty other series; for example, high minimum 4, low
    /// minimum 1 and no median gives 1.
    /// </summary>
    protected override double? GetDataMin()
    {
        if (HiRenderData == null || HiRenderData.AllXPosElements().Count <= 0)
        {
            return null;
        }
        var min = HiRenderData.AllXPosElements().Min(p => p.MinVal);
        // Null or empty collections are skipped because Min throws on an empty sequence.
        foreach (var data in new[] { LoRenderData, MedianRenderData, OuterHighRenderData, OuterLowRenderData })
        {
            if (data == null || data.AllXPosElements().Count <= 0)
            {
                continue;
            }
            var dataMin = data.AllXPosElements().Min(p => p.MinVal);
            if(dataMin < min)
            {
                min = dataMin;
            }
        }
        return min;

    }
    /// <summary>
    /// Returns null when the high series is absent or empty. Otherwise returns the largest MaxVal
    /// over all series that exist.
    /// </summary>
    protected override double? GetDataMax()
    {
        if (HiRenderData == null || HiRenderData.AllXPosElements().Count <= 0)
        {
            return null;
        }
        var hiMax = HiRenderData.AllXPosElements().Max(e => e.MaxVal);
        // The cast to double? makes Max return null on an empty sequence instead of throwing, and
        // the null-conditional operator gives null when the collection itself is absent.
        double? loMax = LoRenderData?.AllXPosElements().Max(e => (double?)e.MaxVal);
        double? medianMax = MedianRenderData?.AllXPosElements().Max(e => (double?)e.MaxVal);
        double? outerHiMax = OuterHighRenderData?.AllXPosElements().Max(e => (double?)e.MaxVal);
        double? outerLoMax = OuterLowRenderData?.AllXPosElements().Max(e => (double?)e.MaxVal);

        // Max over nullable values ignores nulls, so missing series drop out. For example, high
        // 10, low null and outer high 12 gives 12.
        return (new List<double?>() { hiMax, loMax, medianMax, outerHiMax, outerLoMax }).Max();
    }

    /// <summary>
    /// After the base creates its handler, this makes sure the low parameters exist; ??= keeps an
    /// existing instance.
    /// </summary>
    protected override void CreateDataHandler()
    {
        base.CreateDataHandler();
        LoRenderRefParams ??= new(this);
    }
    #endregion

    #region render methods

    #region main functions
    public override void UpdateRenderData()
    {
        // Sets the axis unit converter from the high source's database unit of measure before any
        // data is prepared.
        SetUnitConverterForAxis(HiValDataSource.DatabaseUnitOfMeasure);
        // If either required source has no manager, the prepare times are left as they were, but
        // the data is still prepared and resampled.
        if (HiValDataSource?.Manager == null || LoValDataSource?.Manager == null)
        {
            PrepareRenderData();
            ResampleRenderData();
            return;
        }
        // Each parameter object is stamped with its own source's last update time before
        // preparation runs.
        HiRenderRefParams.CurrentPrepareTime = HiValDataSource.Manager.LastUpdateTime;
        LoRenderRefParams.CurrentPrepareTime = LoValDataSource.Manager.LastUpdateTime;
        if (MedianDataSource != null)
        {
            MedianRenderRefParams.CurrentPrepareTime = MedianDataSource.Manager.LastUpdateTime;
        }
        if (OuterHighDataSource != null)
        {
            OuterHiRenderRefParams.CurrentPrepareTime = OuterHighDataSource.Manager.LastUpdateTime;
        }
        if (OuterLowDataSource != null)
        {
            OuterLowRenderRefParams.CurrentPrepareTime = OuterLowDataSource.Manager.LastUpdateTime;
        }
        PrepareRenderData();
        ResampleRenderData();
    }

    /// <summary>
    /// Chooses single-series or all-series preparation. The five UpdateLastPrepare calls run only
    /// if preparation did not throw.
    /// </summary>
    protected override void PrepareRenderData()
    {
        try
        {
            if (ShowAllSeries == false)
            {
                PrepareSingleRenderSeries();
            }
            else
            {
                PrepareMultipleRenderSeries();
            }
            LoRenderRefParams.UpdateLastPrepare();
            RenderRefParams.UpdateLastPrepare();
            MedianRenderRefParams.UpdateLastPrepare();
            OuterHiRenderRefParams.UpdateLastPrepare();
            OuterLowRenderRefParams.UpdateLastPrepare();
        }
        catch (Exception ex) // otherwise any failure to fetch data stops the chart from being usable!
        {
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error preparing render data: ");
        }
    }


        protected override void PrepareSingleRenderSeries()
    {
        // One common range is used for every series, so all collections cover the same x extent.
        var rng = GetCommonRange();
        var hiSlice = HiValDataSource.GetPrimaryDataSeries(rng);
        var loSlice = LoValDataSource.GetPrimaryDataSeries(rng);
        // If the high or low slice is missing, the method returns before replacing any collection,
        // and the previous render data stays in place.
        if (hiSlice == null || loSlice == null)
        {
            return;
        }

        // The high series is assigned to the base RenderData, which is what HiRenderData returns.
        var hiData = HiRenderRefParams.ConvertTupleList(hiSlice, true);
        RenderData = new SingleSeriesRenderElementCollection() { Series = hiData };
        var loData = LoRenderRefParams.ConvertTupleList(loSlice, true);
        LoRenderData = new SingleSeriesRenderElementCollection() { Series = loData };
        // Optional collections are rebuilt only when their source is set; a collection built
        // earlier is not cleared here.
        if (MedianDataSource != null)
        {
            var medianSlice = MedianDataSource.GetPrimaryDataSeries(rng);
            var medianData = MedianRenderRefParams.ConvertTupleList(medianSlice, true);
            MedianRenderData = new SingleSeriesRenderElementCollection() { Series = medianData };
        }
        if (OuterHighDataSource != null)
        {
            var outerHiSlice = OuterHighDataSource.GetPrimaryDataSeries(rng);
            var outerHiData = OuterHiRenderRefParams.ConvertTupleList(outerHiSlice, true);
            OuterHighRenderData = new SingleSeriesRenderElementCollection() { Series = outerHiData };
        }
        // This early return skips only the outer low series; all the other series have already
        // been built.
        if (OuterLowDataSource == null)
        {
            return;
        }
        var outerLoSlice = OuterLowDataSource.GetPrimaryDataSeries(rng);
        var outerLoData = OuterLowRenderRefParams.ConvertTupleList(outerLoSlice, true);
        OuterLowRenderData = new SingleSeriesRenderElementCollection() { Series = outerLoData };
    }

    /// <summary>
    /// Each collection is resampled with its matching parameters; null collections are skipped.
    /// </summary>
    protected override void ResampleRenderData()
    {
        HiRenderData?.ResampleData(HiRenderRefParams, true);
        LoRenderData?.ResampleData(LoRenderRefParams, true);
        MedianRenderData?.ResampleData(MedianRenderRefParams, true);
        OuterHighRenderData?.ResampleData(OuterHiRenderRefParams, true);
        OuterLowRenderData?.ResampleData(OuterLowRenderRefParams, true);
    }

    /// <summary>
    /// Builds all-series collections: each data series in the common range is converted and added,
    /// and PrepareXValData runs once after all series are added, before the collection is assigned.
    /// </summary>
    protected override void PrepareMultipleRenderSeries()
    {
        var rng = GetCommonRange();


        var hiSlices = HiValDataSource.GetAllDataSeriesForExtent(rng);
        var loSlices = LoValDataSource.GetAllDataSeriesForExtent(rng);
        // Both the high and the low source must return at least one series, or nothing is
        // replaced.
        if (hiSlices == null || hiSlices.Count == 0 || loSlices == null || loSlices.Count == 0)
        {
            return;
        }
        var hiObj = new MultiSeriesElementCollection();
        foreach (var srcSeries in hiSlices)
        {
            var renderSeries = HiRenderRefParams.ConvertTupleList(srcSeries, true);
            hiObj.AddSeries(renderSeries);
        }
        hiObj.PrepareXValData();
        RenderData = hiObj;
        var loObj = new MultiSeriesElementCollection();
        foreach (var srcSeries in loSlices)
        {
            var renderSeries = LoRenderRefParams.ConvertTupleList(srcSeries, true);
            loObj.AddSeries(renderSeries);
        }
        loObj.PrepareXValData();
        LoRenderData = loObj;
        if (MedianDataSource != null)
        {
            var medianSlices = MedianDataSource.GetAllDataSeriesForExtent(rng);
            var medianObj = new MultiSeriesElementCollection();
            // Same conversion as for high and low, written with Select; each converted series is
            // added in source order.
            foreach (var renderSeries in medianSlices.Select(srcSeries => MedianRenderRefParams.ConvertTupleList(srcSeries, true)))
            {
                medianObj.AddSeries(renderSeries);
            }
            medianObj.PrepareXValData();
            MedianRenderData = medianObj;
        }
        if (OuterHighDataSource != null)
        {
            var outerHiSlice = OuterHighDataSource.GetAllDataSeriesForExtent(rng);
            var outerHiObj = new MultiSeriesElementCollection();
            foreach (var renderSeries in outerHiSlice.Select(srcSeries => OuterHiRenderRefParams.ConvertTupleList(srcSeries, true)))
            {
                outerHiObj.AddSeries(renderSeries);
            }
            outerHiObj.PrepareXValData();
            OuterHighRenderData = outerHiObj;
        }
        if (OuterLowDataSource != null)
        {
            var outerLoSlices = OuterLowDataSource.GetAllDataSeriesForExtent(rng);
            var outerLoObj = new MultiSeriesElementCollection();
            foreach (var renderSeries in outerLoSlices.Select(srcSeries => OuterLowRenderRefParams.ConvertTupleList(srcSeries, true)))
            {
                outerLoObj.AddSeries(renderSeries);
            }
            outerLoObj.PrepareXValData();
            OuterLowRenderData = outerLoObj;
        }
    }

    /// <summary>
    /// Only the high and low collections are prepared here; the optional ones are prepared as they
    /// are built in PrepareMultipleRenderSeries.
    /// </summary>
    protected override void PrepareXValData()
    {
        HiRenderData?.PrepareXValData();
        LoRenderData?.PrepareXValData();
    }
    #endregion //main functions

    #region exposed render methods
    public override void RenderPlot(DrawingContext dc, Size canvasSize)
    {
        // Nothing is drawn when the control is hidden or either scale is missing.
        if (Visibility != Visibility.Visible)
        {
            return;
        }
        if (CommonScale == null || DependentScale == null)
        {
            return;
        }
        // These parameters are set before UpdateRenderData so that the data refresh that follows
        // uses them.
        HiRenderRefParams.CurrentElementPerimeter = 3.0;
        HiRenderRefParams.UseAccumulation = AccumulateValues;
        LoRenderRefParams.CurrentElementPerimeter = 3.0;
        LoRenderRefParams.UseAccumulation = AccumulateValues;
        MedianRenderRefParams.CurrentElementPerimeter = 3.0;
        MedianRenderRefParams.UseAccumulation = AccumulateValues;
        OuterHiRenderRefParams.CurrentElementPerimeter = 3.0;
        OuterHiRenderRefParams.UseAccumulation = AccumulateValues;
        OuterLowRenderRefParams.CurrentElementPerimeter = 3.0;
        OuterLowRenderRefParams.UseAccumulation = AccumulateValues;
        UpdateRenderData();
        // Both required collections must exist before anything is drawn.
        if (HiRenderData == null || LoRenderData == null)
        {
            return;
        }
        Rect drawingRect = new(new Point(0, 0), canvasSize);
        // The clip keeps the drawing inside the canvas; it is popped at the end, and there is no
        // return between the push and the pop.
        dc.PushClip(new RectangleGeometry(drawingRect));
        // NaN means there is no previous point yet: the first valid point only records its
        // position, and drawing starts from the second.
        double lastX = double.NaN;
        double lastHi = double.NaN;
        double lastLo = double.NaN;
        // Optional previous values stay null while their series is absent.
        double? lastMed = null;
        double? lastOuterHi = null;
        double? lastOuterLo = null;
        Pen hiPen = new(HiLineBrush, HiLineThickness)

        {
            DashStyle = GetLineStyle(HiLineStyle)
        };
        Pen loPen = new(LoLineBrush, LoLineThickness)

        {
            DashStyle = GetLineStyle(LoLineStyle)
        };
        Pen medianPen = new(MedianLineBrush, MedianLineThickness)

        {
            DashStyle = GetLineStyle(MedianLineStyle)
        };
        Pen outerHiPen = new(OuterHighLineBrush, OuterHighLineThickness)

        {
            DashStyle = GetLineStyle(OuterHighLineStyle)
        };
        Pen outerLoPen = new(OuterLowLineBrush, OuterLowLineThickness)

        {
            DashStyle = GetLineStyle(OuterLowLineStyle)
        };
        // Each fill brush's opacity is set to 0.5 and the brush is reassigned to its property;
        // frozen brushes are cloned first, because a frozen brush cannot be modified.
        ShadeBrush = WithHalfOpacity(ShadeBrush);
        InnerHighBrush = WithHalfOpacity(InnerHighBrush);
        InnerLowBrush = WithHalfOpacity(InnerLowBrush);
        OuterHighBrush = WithHalfOpacity(OuterHighBrush);
        OuterLowBrush = WithHalfOpacity(OuterLowBrush);
        // The high series drives the x positions; the other series are looked up at the same
        // RenderXPos.
        foreach (var hiPoint in HiRenderData.AllXPosElements())
        {
            // Invalid points are skipped without resetting the last values, so the next valid
            // point connects back to the last valid one.
            if (!hiPoint.ValidForDisplay)
            {
                continue;
            }
            var loPoint = LoRenderData.PointForXPos(hiPoint.RenderXPos, 0, true);
            var medianPoint = MedianRenderData?.PointForXPos(hiPoint.RenderXPos, 0, true);
            var outerHi = OuterHighRenderData?.PointForXPos(hiPoint.RenderXPos, 0, true);
            var outerLo = OuterLowRenderData?.PointForXPos(hiPoint.RenderXPos, 0, true);
            var xPos = hiPoint.RenderXPos;
            double hi, lo;
            double? med, outerHiVal, outerLoVal;
            // YPos values are subtracted from the canvas height to get top-down screen
            // coordinates; for example, height 200 and MaxYPos 150 give y 50. In all-series mode,
            // high uses MaxYPos and low uses MinYPos, so the band covers the envelope of the
            // series.
            if (ShowAllSeries)
            {
                hi = canvasSize.Height - hiPoint.MaxYPos;
                lo = canvasSize.Height - loPoint.MinYPos;
                med = medianPoint == null ? null : canvasSize.Height - medianPoint.SingleYPos;
                outerLoVal = outerLo == null ? null : canvasSize.Height - outerLo.MinYPos;
                outerHiVal = outerHi == null ? null : canvasSize.Height - outerHi.MaxYPos;
            }
            else
            {
                hi = canvasSize.Height - hiPoint.SingleYPos;
                lo = canvasSize.Height - loPoint.SingleYPos;
                med = medianPoint == null ? null : canvasSize.Height - medianPoint.SingleYPos;
                outerLoVal = outerLo == null ? null : canvasSize.Height - outerLo.SingleYPos;
                outerHiVal = outerHi == null ? null : canvasSize.Height - outerHi.SingleYPos;
            }

            // Each segment runs from the previous x to the current x as a quadrilateral: previous
            // top, current top, current bottom, previous bottom.
            if (!double.IsNaN(lastHi) && !double.IsNaN(lastLo))
            {
                DrawArea(dc, new Point(lastX, lastHi), new Point(xPos, hi), new Point(xPos, lo), new Point(lastX, lastLo), ShadeBrush);
                if (med.HasValue)
                {
                    // When the previous median is null, GetValueOrDefault yields 0, so the quad's
                    // previous corner is at y 0.
                    DrawArea(dc, new Point(lastX, lastHi), new Point(xPos, hi), new Point(xPos, med.Value), new Point(lastX, lastMed.GetValueOrDefault()), InnerHighBrush);
                    DrawArea(dc, new Point(lastX, lastMed.GetValueOrDefault()), new Point(xPos, med.Value), new Point(xPos, lo), new Point(lastX, lastLo), InnerLowBrush);
                }
                if(outerHiVal.HasValue)
                {
                    DrawArea(dc, new Point(lastX, lastHi), new Point(xPos, hi), new Point(xPos, outerHiVal.Value), new Point(lastX, lastOuterHi.GetValueOrDefault()), OuterHighBrush);
                }
                if(outerLoVal.HasValue)
                {
                    DrawArea(dc, new Point(lastX, lastLo), new Point(xPos, lo), new Point(xPos, outerLoVal.Value), new Point(lastX, lastOuterLo.GetValueOrDefault()), OuterLowBrush);
                }

                // Lines are drawn after the fills so that they sit on top of the shading.
                dc.DrawLine(hiPen, new Point(lastX, lastHi), new Point(xPos, hi));
                dc.DrawLine(loPen, new Point(lastX, lastLo), new Point(xPos, lo));
                if (med.HasValue)
                {
                    dc.DrawLine(medianPen, new Point(lastX, lastMed.GetValueOrDefault()), new Point(xPos, med.Value));
                }
                if (outerLoVal.HasValue)
                {
                    dc.DrawLine(outerLoPen, new Point(lastX, lastOuterLo.GetValueOrDefault()), new Point(xPos, outerLoVal.Value));
                }
                if (outerHiVal.HasValue)
                {
                    dc.DrawLine(outerHiPen, new Point(lastX, lastOuterHi.GetValueOrDefault()), new Point(xPos, outerHiVal.Value));
                }

            }
            // The current values become the previous corner of the next segment.
            lastX = xPos;
            lastHi = hi;
            lastLo = lo;
            lastMed = med;
            lastOuterHi = outerHiVal;
            lastOuterLo = outerLoVal;
        }
        dc.Pop();
    }

    /// <summary>
    /// Maps the configured line style to a WPF dash style; any value not listed falls back to
    /// solid.
    /// </summary>
    private DashStyle GetLineStyle(LineStyleType lineStyle)
    {
        return lineStyle switch
        {
            LineStyleType.Dot => DashStyles.Dot,
            LineStyleType.Dash => DashStyles.Dash,
            LineStyleType.DashDot => DashStyles.DashDot,
            _ => DashStyles.Solid,
        };
    }
    /// <summary>
    /// Returns the number of data series specimen elements to be rendered for this chart type.
    /// </summary>
    /// <returns><see cref="int"/></returns>
    public override int GetSpecimenElementCount()
    {
        // High and low always take a legend row, and each optional source that is set adds one
        // more, giving 2 to 5 rows.
        var ret = 2;
        if(MedianDataSource != null)  
        {
            ret++;
        }
        if(OuterHighDataSource != null)
        {
            ret++;
        }
        if(OuterLowDataSource != null)
        {
            ret++;
        }
        return ret;
    }
    /// <summary>
    /// Displays a specimen of this type of plot.
    /// </summary>
    /// <param name="renderRect">Rectangle in which to include this specimen, updated as needed in this method.</param>
    /// <param name="specimenWidth">Specified width of specimen symbol.</param>
    /// <param name="currentValidityTime">Time corresponding to current horizontal position of mouse if over the plot region.</param>
    /// <param name="currentXPos">Horizontal position of mouse if over this plot region.</param>
    /// <param name="itemTxtBrush">Brush use to render text.</param>
    /// <param name="dc"><see cref="DrawingContext"/> of chart for rendering.</param>
    /// <param name="fontSize">Font size for rendering legend text.</param>
    public override void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth, DateTime currentValidityTime, double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize)
    {
        // Lays out the legend. A sample string's height sets the row spacing, and five row lines
        // are computed. The high element is found near the mouse x, and the other series are read
        // at that element's x. The renderRect is widened to fit the longest text. Errors are
        // logged and swallowed.
        try
        {
            FormattedText formattedText;
            // Only the height of this text is used, as the row pitch for the sample lines.
            formattedText = (GetNormalLegendFormattedText("Specimen Text", fontSize, itemTxtBrush));

            double yTop = renderRect.Top + 1;
            double xRight = renderRect.Left + specimenWidth - 3;
            _lineEndPoints.Clear();
            _lineStartPoints.Clear();
            for (var i = 0; i < 5; i++)
            {
                // Row i is centred at yTop + height × (i + 0.5). For example, top 11 and height 14
                // put row 0 at 18 and row 1 at 32.
                var yPos = yTop + (formattedText.Height * (i + 0.5));
                _lineStartPoints.Add(new Point(renderRect.Left, yPos));
                _lineEndPoints.Add(new Point(xRight, yPos));
            }
            var renderX = renderRect.Left + 2 + specimenWidth;
            _textPoint = new Point(renderX, yTop);
            // Rows show a dash placeholder until matching values are found.
            var hiTxt = HiLabel + ": - ";
            var loTxt = LoLabel + ": - ";
            var medTxt = MedianLabel + ": - ";
            var hiOuterTxt = OuterHighLabel + ": -";
            var loOuterTxt = OuterLowLabel + ": -";
            var timestampTxt = "";

            // The lookup tolerance is markerWidth, but never less than 3.
            var hiVal = HiRenderData?.PointForXPos(currentXPos, markerWidth < 3 ? 3 : markerWidth, false);
            IXPosElement loVal = null;
            IXPosElement medVal = null;
            IXPosElement outerHiVal = null;
            IXPosElement outerLoVal = null;
            // The other series and the timestamp are read only when a high element exists and
            // holds a value.
            if (hiVal != null && !hiVal.IsNullValue)
            {
                loVal = LoRenderData?.PointForXPos(hiVal.RenderXPos, 0, true);
                medVal = MedianRenderData?.PointForXPos(hiVal.RenderXPos, 0, true);
                outerHiVal = OuterHighRenderData?.PointForXPos(hiVal.RenderXPos, 0, true);
                outerLoVal = OuterLowRenderData?.PointForXPos(hiVal.RenderXPos, 0, true);
                timestampTxt = GetLegendTimestampString(hiVal.RenderTime, true);
            }
            var yAxisUnit = DependentScale.GetAxisUnit();
            var yAxisUnitTxt = yAxisUnit.Symbol;
            // The high and low texts get values only when the low element is valid too; otherwise
            // both keep their placeholders.
            if (loVal != null && !loVal.IsNullValue)
            {
                if (ShowAllSeries)
                {
                    hiTxt = $"{HiLabel}: ({timestampTxt}) = {hiVal.MaxVal.ToString(ValueRenderFormat)}{yAxisUnitTxt} ";
                    loTxt = $"{LoLabel}: ({timestampTxt}) = {loVal.MinVal.ToString(ValueRenderFormat)}{yAxisUnitTxt} ";
                }
                else
                {
                    hiTxt = $"{HiLabel}: ({timestampTxt}) = {hiVal.SingleVal.ToString(ValueRenderFormat)}{yAxisUnitTxt} ";
                    loTxt = $"{LoLabel}: ({timestampTxt}) = {loVal.SingleVal.ToString(ValueRenderFormat)}{yAxisUnitTxt} ";
                }
            }
            if (medVal != null)
            {
                medTxt = $"{MedianLabel}: ({timestampTxt}) = {medVal.SingleVal.ToString(ValueRenderFormat)}{yAxisUnitTxt} ";
            }
            if (outerHiVal != null)
            {
                // In all-series mode, outer high shows its maximum and outer low its minimum,
                // matching the edges drawn in RenderPlot.
                hiOuterTxt = $"{OuterHighLabel}: ({timestampTxt}) = {(ShowAllSeries ? outerHiVal.MaxVal : outerHiVal.SingleVal).ToString(ValueRenderFormat)}{yAxisUnitTxt}";
            }
            if (outerLoVal != null)
            {
                loOuterTxt = $"{OuterLowLabel}: ({timestampTxt}) = {(ShowAllSeries ? outerLoVal.MinVal : outerLoVal.SingleVal).ToString(ValueRenderFormat)}{yAxisUnitTxt}";
            }
            _hiLabelText = GetNormalLegendFormattedText(hiTxt, fontSize, itemTxtBrush);

            var hiTxtWidth = _hiLabelText.Width;
            _loLabelText = GetNormalLegendFormattedText(loTxt, fontSize, itemTxtBrush);
            var loTxtWidth = _loLabelText.Width;
            _medianLabelText = GetNormalLegendFormattedText(medTxt, fontSize, itemTxtBrush);
            // Optional rows with no element count as zero width, so their placeholders never widen
            // the legend.
            var medTxtWidth = medVal == null ? 0 : _medianLabelText.Width;
            _outerHiLabelText = GetNormalLegendFormattedText(hiOuterTxt, fontSize, itemTxtBrush);
            var outerHiTxtWidth = outerHiVal == null ? 0 : _outerHiLabelText.Width;
            _outerLoLabelText = GetNormalLegendFormattedText(loOuterTxt, fontSize, itemTxtBrush);
            var outerLoTxtWidth = outerLoVal == null ? 0 : _outerLoLabelText.Width;

            var allWidths = new List<double>() { hiTxtWidth, loTxtWidth, medTxtWidth, outerHiTxtWidth, outerLoTxtWidth };

            // The rectangle only grows, to the sample width plus 2 plus the widest text; it never
            // shrinks.
            var testWidth = specimenWidth + 2 + allWidths.Max();
            if (testWidth > renderRect.Width)
            {
                renderRect.Width = testWidth;
            }
        }
        catch (Exception ex)
        {
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error retrieving scrub data for Hi-lo band plot: ");
        }
    }
    /// <summary>
    /// Draws this type of plot for a specimen of this plot type.
    /// </summary>
    /// <param name="dc"><see cref="DrawingContext"/> of the plot.</param>
    public override void DrawSpecimenComponent(DrawingContext dc)
    {
        // Returns unless RenderSpecimen has filled all five texts and all five row points.
        if (_hiLabelText == null || _loLabelText == null || _medianLabelText == null || _outerHiLabelText == null || _outerLoLabelText == null || _lineStartPoints.Count < 5 || _lineEndPoints.Count < 5)
        {
            return;
        }
        // The shaded sample is a quad between the row 0 and row 1 lines, filled at half opacity.
        var areaGeometry = new StreamGeometry();
        using (StreamGeometryContext geometryContext = areaGeometry.Open())
        {
            geometryContext.BeginFigure(_lineStartPoints[0], isClosed: true, isFilled: true);
            var polyLinePoints = new PointCollection
            {
                _lineEndPoints[0],
                _lineEndPoints[1],
                _lineStartPoints[1]
            };
            geometryContext.PolyLineTo(polyLinePoints, isStroked: true, isSmoothJoin: true);
        }

        dc.PushOpacity(0.5);
        dc.DrawGeometry(ShadeBrush, new Pen(Brushes.Transparent, 0), areaGeometry);
        dc.Pop();
        Pen hiPen = new(HiLineBrush, HiLineThickness)

        {
            DashStyle = GetLineStyle(HiLineStyle)
        };
        Pen loPen = new(LoLineBrush, LoLineThickness)

        {
            DashStyle = GetLineStyle(LoLineStyle)
        };
        Pen medianPen = new(MedianLineBrush, MedianLineThickness)

        {
            DashStyle = GetLineStyle(MedianLineStyle)
        };
        Pen outerHiPen = new(OuterHighLineBrush, OuterHighLineThickness)

        {
            DashStyle = GetLineStyle(OuterHighLineStyle)
        };
        Pen outerLoPen = new(OuterLowLineBrush, OuterLowLineThickness)

        {
            DashStyle = GetLineStyle(OuterLowLineStyle)
        };
        
        dc.DrawLine(hiPen, _lineStartPoints[0], _lineEndPoints[0]);
        dc.DrawLine(loPen, _lineStartPoints[1], _lineEndPoints[1]);
        
        
            dc.DrawText(_hiLabelText, _textPoint);
        _textPoint.Y += _hiLabelText.Height + 1;

            dc.DrawText(_loLabelText, _textPoint);
        // Optional rows are packed below the low row, so an optional series' row index depends on
        // which earlier optional sources exist.
        if(MedianDataSource != null)
        {
            dc.DrawLine(medianPen, _lineStartPoints[2], _lineEndPoints[2]);
            _textPoint.Y += _loLabelText.Height + 1;
            dc.DrawText(_medianLabelText, _textPoint);
        }
        if (OuterHighDataSource != null)
        {
            // With no median, outer high takes row 2; otherwise it takes row 3.
            var outerHiRow = MedianDataSource != null ? 3 : 2;
            dc.DrawLine(outerHiPen, _lineStartPoints[outerHiRow], _lineEndPoints[outerHiRow]);
            // The text moves down by the median label's height plus 1, whether or not the median
            // row was drawn.
            _textPoint.Y += _medianLabelText.Height+1;
            dc.DrawText(_outerHiLabelText, _textPoint);
        }
        if (OuterLowDataSource == null)
        {
            return;
        }
        // For example, with no median and an outer high present, outer low goes to row 2 + 0 + 1 =
        // 3.
        var outerLoRow = 2 + (MedianDataSource != null ? 1 : 0) + (OuterHighDataSource != null ? 1 : 0);
        dc.DrawLine(outerLoPen, _lineStartPoints[outerLoRow], _lineEndPoints[outerLoRow]);
        _textPoint.Y += _outerHiLabelText.Height+1;
        dc.DrawText(_outerLoLabelText, _textPoint);
    }
    #endregion //exposed render methods

    #endregion //render methods

    #region plot data methods
    /// <summary>
    /// The base settings are applied first; any plot that is not a HighLowBandPlot receives only
    /// those.
    /// </summary>
    public override void SetPlot(EcChartDefinition.Plot.Plot plot)
    {
        base.SetPlot(plot);
        if (plot is not HighLowBandPlot hbp)
        {
            return;
        }
        HiLabel = hbp.HighLabel;
        // Each configured colour is wrapped in a new SolidColorBrush, which RenderPlot later sets
        // to half opacity.
        HiLineBrush = new SolidColorBrush(hbp.HighLineColourInColor);
        HiLineStyle = hbp.HighLineType;
        HiLineThickness = hbp.HighLineThickness;
        LoLabel = hbp.LowLabel;
        LoLineBrush = new SolidColorBrush(hbp.LowLineColourInColor);
        LoLineStyle = hbp.LowLineType;
        LoLineThickness = hbp.LowLineThickness;
        MedianLabel = hbp.MedianLabel;
        MedianLineBrush = new SolidColorBrush(hbp.MedianLineColourInColor);
        MedianLineThickness = hbp.MedianLineThickness;
        MedianLineStyle = hbp.MedianLineType;
        OuterHighLabel = hbp.OuterHighLabel;
        OuterHighLineBrush = new SolidColorBrush(hbp.OuterHighLineColourInColor);
        OuterHighLineThickness = hbp.OuterHighLineThickness;
        OuterHighLineStyle = hbp.OuterHighLineType;
        OuterLowLabel = hbp.OuterLowLabel;
        OuterLowLineBrush = new SolidColorBrush(hbp.OuterLowLineColourInColor);
        OuterLowLineThickness = hbp.OuterLowLineThickness;
        OuterLowLineStyle = hbp.OuterLowLineType;
        ShadeBrush = new SolidColorBrush(hbp.ShadeColourInColor);
        AccumulateValues = hbp.AccumulateValues;
        InnerHighBrush = new SolidColorBrush(hbp.InnerHighColorInColor);
        InnerLowBrush = new SolidColorBrush(hbp.InnerLowColorInColor);
        OuterHighBrush = new SolidColorBrush(hbp.OuterHighColorInColor);
        OuterLowBrush = new SolidColorBrush(hbp.OuterLowColorInColor);
        // ShowExtendedData is passed to every source; the high and low sources are dereferenced
        // here without a null check.
        HiValDataSource.ShowExtendedData = ShowExtendedData;
        LoValDataSource.ShowExtendedData = ShowExtendedData;
        if (MedianDataSource != null)
        {
            MedianDataSource.ShowExtendedData = ShowExtendedData;
        }
        if (OuterHighDataSource != null)
        {
            OuterHighDataSource.ShowExtendedData = ShowExtendedData;
        }
        if (OuterLowDataSource != null)
        {
            OuterLowDataSource.ShowExtendedData = ShowExtendedData;
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// Fills the closed polygon p0, p1, p2, p3 with the brush and a zero-width transparent pen, so
    /// the area has no visible outline.
    /// </summary>
    private void DrawArea(DrawingContext dc, Point p0, Point p1, Point p2, Point p3, Brush brush)
    {
        var areaGeometry = new StreamGeometry();
        using (StreamGeometryContext geometryContext = areaGeometry.Open())
        {
            geometryContext.BeginFigure(p0, isClosed: true, isFilled: true);
            var polyLinePoints = new PointCollection
            {
                p1,
                p2,
                p3
            };
            geometryContext.PolyLineTo(polyLinePoints, isStroked: true, isSmoothJoin: true);
        }

        // Opacity 1 leaves the brush's own opacity as the only transparency applied.
        dc.PushOpacity(1);
        dc.DrawGeometry(brush, new Pen(Brushes.Transparent, 0), areaGeometry);
        dc.Pop();
    }

    /// <summary>
    /// Frozen brushes, such as the shared Brushes values used as defaults, are cloned; unfrozen
    /// ones are changed in place. Repeated calls leave the opacity at 0.5.
    /// </summary>
    private static Brush WithHalfOpacity(Brush brush)
    {
        var ret = brush.IsFrozen ? brush.Clone() : brush;
        ret.Opacity = 0.5;
        return ret;
    }

    #endregion
}
