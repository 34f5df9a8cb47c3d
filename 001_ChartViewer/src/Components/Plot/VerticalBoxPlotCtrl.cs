/*
 * Draws a time-based vertical box plot. For each median point it looks up the inner-high,
 * inner-low and optional outer and opacity points that share its display time, then draws a filled
 * body, a median line and whiskers. Every RenderPlot call refetches and converts all series
 * through UpdateRenderData before drawing. RenderSeries then records the value extremes that
 * GetDataMin and GetDataMax report for axis scaling. The legend works in two steps: RenderSpecimen
 * lays out positions and texts into fields, and DrawSpecimenComponent draws them afterwards, so it
 * must run second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ChartViewer.Model;
using EcChartDefinition.Axis;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace ChartViewer.Components.Plot;

public class VerticalBoxPlotCtrl : BaseNumericPlotCtrl
{
    /// <summary>
    /// Legend layout state written by RenderSpecimen and read by DrawSpecimenComponent;
    /// DrawSpecimenComponent moves _textPoint down as it draws each row.
    /// </summary>
    private Point _medianLineStart;
    private Point _medianLineEnd;
    private Point _textPoint;
    /// <summary>
    /// Height of a sample legend line, used as the row pitch for the specimen lines.
    /// </summary>
    private double _sampleTextHeight;
    private double _specimenWidth;
    /// <summary>
    /// Legend texts for each series; the optional ones stay null until their render data exists,
    /// and GetSpecimenElementCount counts the non-null ones.
    /// </summary>
    private FormattedText _medianText;
    private FormattedText _innerHighText;
    private FormattedText _innerLowText;
    private FormattedText _outerHighText;
    private FormattedText _outerLowText;
    private FormattedText _opacityText;

    public IDataSource MedianDataSource { get; set; }
    public IDataSource InnerHighDataSource { get; set; }
    public IDataSource InnerLowDataSource { get; set; }
    public IDataSource OuterHighDataSource { get; set; }
    public IDataSource OuterLowDataSource { get; set; }
    public bool UseOpacity { get; set; }
    public IDataSource OpacityDataSource { get; set; }
    public double OpacityMinVal { get; set; }
    /// <summary>
    /// The effective bar width, which DetermineBarWidth may shrink to fit the data spacing.
    /// </summary>
    private long _barWidthSeconds = 3600;
    /// <summary>
    /// The width last given through BarWidthSeconds; DetermineBarWidth restores the effective width
    /// from it before shrinking, so one narrow update does not stick.
    /// </summary>
    private long _configuredBarWidthSeconds = 3600;
    /// <summary>
    /// Setting the property resets both the effective and the configured width, so it always undoes
    /// any earlier padding reduction.
    /// </summary>
    public long BarWidthSeconds { get => _barWidthSeconds; set { _barWidthSeconds = value; _configuredBarWidthSeconds = value; } }
    public bool EnablaBarPadding { get; set; } = true;
    public ValidityTimePointType ValidityTimePoint { get; set; } = ValidityTimePointType.End;
    public Brush LineBrush { get; set; } = Brushes.Black;
    public double LineThickness { get; set; } = 1;
    public Pen LinePen { get; set; } = new Pen(Brushes.Black, 1);
    public Brush FillBrush { get; set; } = Brushes.Green;
    public string MedianLabel { get; set; } = "";
    public Pen MedianLinePen { get; set; } = new Pen(Brushes.Black, 2);
    public string InnerHighLabel { get; set; } = "";
    public string InnerLowLabel { get; set; } = "";
    public bool UseOuterHighMarker { get; set; } = true;
    public bool UseOuterLowMarker { get; set; } = true;
    public string OuterHighLabel { get; set; } = "";
    public string OuterLowLabel { get; set; } = "";
    public Pen OuterHighLinePen { get; set; } = new Pen(Brushes.Black, 1);
    public Pen OuterLowLinePen { get; set; } = new Pen(Brushes.Black, 1);
    public string OpacityLabel { get; set; } = "";
    public double OpacityMaxVal { get; set; } = 100;
    public IRenderElementCollection MedianRenderData { get; set; }
    public RenderReferenceParams MedianRenderRefParams { get; set; }
    public IRenderElementCollection InnerHighRenderData { get; set; }
    public IRenderElementCollection InnerLowRenderData { get; set; }
    public RenderReferenceParams InnerHighRenderRefParams { get; set; }
    public RenderReferenceParams InnerLowRenderRefParams { get; set; }
    public IRenderElementCollection OuterHighRenderData { get; set; }
    public IRenderElementCollection OuterLowRenderData { get; set; }
    public RenderReferenceParams OuterHighRenderRefParam { get; set; }
    public RenderReferenceParams OuterLowRenderRefParam { get; set; }
    public IRenderElementCollection OpacityRenderData { get; set; }
    public RenderReferenceParams OpacityRenderRefParam { get; set; }

    /// <summary>
    /// Extremes found during the last RenderSeries pass and returned by GetDataMin/GetDataMax; they
    /// stay null until a pass sees at least one inner-high point.
    /// </summary>
    private double? _maxValue;
    private double? _minValue;

    public VerticalBoxPlotCtrl()
    {
        // Only the three required series get reference params here; the outer and opacity params
        // are created in InitializeRenderData each time their series is present.
        MedianRenderRefParams = new RenderReferenceParams(this);
        InnerHighRenderRefParams = new RenderReferenceParams(this);
        InnerLowRenderRefParams = new RenderReferenceParams(this);
    }

    public override void RenderPlot(DrawingContext dc, Size canvasSize)
    {
        // Hidden plots neither fetch data nor update the cached extremes.
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        var renderBounds = new Rect(new Point(0, 0), canvasSize);
        // Drawing is clipped to the canvas. Errors are logged and swallowed, so control always
        // reaches the Pop below, which balances this PushClip.
        dc.PushClip(new RectangleGeometry(renderBounds));
        try
        {
            HandleRenderPlot(dc, canvasSize);
        }
        catch (Exception exc)
        {
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(exc, "Error rendering box plot:");
        }

        dc.Pop();
    }

    /// <summary>
    /// The axis range comes from the extremes cached by the previous render, not from a fresh scan
    /// of the data.
    /// </summary>
    protected override double? GetDataMin()
    {
        return _minValue;
    }

    protected override double? GetDataMax()
    {
        return _maxValue;
    }

    public override void UpdateRenderData()
    {
        // The unit converter is chosen from the median source's database unit only, so all series
        // are assumed to share it.
        SetUnitConverterForAxis(MedianDataSource.DatabaseUnitOfMeasure);

        if (PlotCanvas != null)
        {
            // Aliased edges keep the box borders and lines free of anti-aliased blur.
            RenderOptions.SetEdgeMode(PlotCanvas, EdgeMode.Aliased);
        }

        // ShowAllSeries picks between all series with a mean value and only the primary series;
        // every source uses the same range from GetCommonRange.
        var medianSeries = ShowAllSeries
            ? MedianDataSource.GetAllDataSeriesWithMeanValue(GetCommonRange())
            : MedianDataSource.GetPrimaryDataSeries(GetCommonRange());
        var innerHiSeries = ShowAllSeries
            ? InnerHighDataSource.GetAllDataSeriesWithMeanValue(GetCommonRange())
            : InnerHighDataSource.GetPrimaryDataSeries(GetCommonRange());
        var innerLoSeries = ShowAllSeries
            ? InnerLowDataSource.GetAllDataSeriesWithMeanValue(GetCommonRange())
            : InnerLowDataSource.GetPrimaryDataSeries(GetCommonRange());
        // If any required series is missing, the render data from the previous update stays in
        // place, and HandleRenderPlot draws that data.
        if (medianSeries == null || innerHiSeries == null || innerLoSeries == null)
        {
            return;
        }

        // Outer series are fetched only when their marker is enabled, and a null source also
        // yields a null series through the null-conditional call.
        var outerHiSeries = UseOuterHighMarker
            ? ShowAllSeries
                ? OuterHighDataSource?.GetAllDataSeriesWithMeanValue(GetCommonRange())
                : OuterHighDataSource?.GetPrimaryDataSeries(GetCommonRange())
            : null;

        var outerLoSeries = UseOuterLowMarker
            ? ShowAllSeries
                ? OuterLowDataSource?.GetAllDataSeriesWithMeanValue(GetCommonRange())
                : OuterLowDataSource?.GetPrimaryDataSeries(GetCommonRange())
            : null;

        // Opacity data is fetched only when UseOpacity is on; a null result skips that series
        // below.
        var opacitySeries = UseOpacity
            ? ShowAllSeries
                ? OpacityDataSource?.GetAllDataSeriesWithMeanValue(GetCommonRange())
                : OpacityDataSource?.GetPrimaryDataSeries(GetCommonRange())
            : null;

        // Conversion must happen before DetermineBarWidth, which measures spacing on the newly
        // built median collection, and before ResampleData, which works on the collections built
        // here.
        InitializeRenderData(medianSeries, innerHiSeries, innerLoSeries, outerHiSeries, outerLoSeries, opacitySeries);

        DetermineBarWidth();
        ResampleData();
    }

    public void HandleRenderPlot(DrawingContext dc, Size canvasSize)
    {
        // Data is refetched on every render, so drawing always reflects the current range of the
        // sources.
        UpdateRenderData();

        // These are null only if no update has ever completed the required series.
        if ((MedianRenderData == null) || (InnerHighRenderData == null) || (InnerLowRenderData == null))
        {
            return;
        }

        // Converts the bar width in seconds to pixels at the current time scale.
        var pelsBarWidth = PelsForSecondInterval((int)BarWidthSeconds);

        var x1Offset = 0d;
        // The offset sets where the bar sits relative to its timestamp. For a 20 px bar: End gives
        // -20, so a point at X=100 spans 80..100. Middle gives -10, spanning 90..110. Any other
        // value leaves 0, spanning 100..120.
        if (ValidityTimePoint == ValidityTimePointType.End)
        {
            x1Offset = -pelsBarWidth;
        }
        else if (ValidityTimePoint == ValidityTimePointType.Middle)
        {
            x1Offset = -pelsBarWidth / 2;
        }

        RenderSeries(dc, canvasSize, pelsBarWidth, x1Offset);
    }

    private void RenderSeries(DrawingContext dc, Size canvasSize, double pelsBarWidth, double x1Offset)
    {
        // Required series give sorted lists of displayable elements; an optional series whose
        // collection is null gives null.
        var medianPoints = GetValidElements(MedianRenderData);
        var innerHighPoints = GetValidElements(InnerHighRenderData);
        var innerLowPoints = GetValidElements(InnerLowRenderData);
        var outerHighPoints = GetValidElements(OuterHighRenderData);
        var outerLowPoints = GetValidElements(OuterLowRenderData);
        var opacityPoints = GetValidElements(OpacityRenderData);

        foreach (var element in medianPoints)
        {
            // Only median points are tested against the visible range; the matching bounds are
            // found by timestamp.
            if (!IsElementInRange(element))
            {
                continue;
            }

            // Small-value filtering looks at the absolute median value only.
            if (IgnoreSmallValues && Math.Abs(element.DisplayValue) < SmallValueTolerance)
            {
                continue;
            }

            // Elements are matched by identical DisplayTime. SingleOrDefault throws if two
            // elements share a time; that exception is logged by RenderPlot and stops the rest of
            // this pass.
            var innerHighElement = innerHighPoints.SingleOrDefault(e => e.DisplayTime == element.DisplayTime);
            var innerLowElement = innerLowPoints.SingleOrDefault(e => e.DisplayTime == element.DisplayTime);

            // A box needs both inner bounds. It is also skipped when median and both inner bounds
            // are all at or below 0.05, for example 0.0, 0.02 and 0.05.
            if (innerLowElement == null
                || innerHighElement == null
                || (element.DisplayValue <= 0.05
                    && innerLowElement.DisplayValue <= 0.05
                    && innerHighElement.DisplayValue <= 0.05))
            {
                continue;
            }

            // Null lists for disabled outer series propagate to null elements, which later become
            // null points and mean no whisker.
            var outerHighElement = outerHighPoints?.SingleOrDefault(e => e.DisplayTime == element.DisplayTime);
            var outerLowElement = outerLowPoints?.SingleOrDefault(e => e.DisplayTime == element.DisplayTime);

            // Render Y is measured from the bottom, while WPF Y grows downward. On a 300 px
            // canvas, RenderYPos 50 becomes Y 250.
            var medianPoint = GetDisplayPoint(element, canvasSize);
            var innerHighPoint = GetDisplayPoint(innerHighElement, canvasSize);
            var innerLowPoint = GetDisplayPoint(innerLowElement, canvasSize);

            Point? outerHighPoint = UseOuterHighMarker && outerHighElement != null
                ? GetDisplayPoint(outerHighElement, canvasSize)
                : null;
            Point? outerLowPoint = UseOuterLowMarker && outerLowElement != null
                ? GetDisplayPoint(outerLowElement, canvasSize)
                : null;

            // Without opacity data, or without a matching opacity element, the body is fully
            // opaque.
            double opacity = 1;
            if (UseOpacity && opacityPoints != null)
            {
                var opacityElement = opacityPoints.SingleOrDefault(e => e.DisplayTime == element.DisplayTime);
                if (opacityElement != null)
                {
                    // Maps the value linearly from [OpacityMinVal, OpacityMaxVal] onto [0, 1].
                    // With min 0 and max 100, a value of 25 gives 0.25.
                    opacity = (1 / (OpacityMaxVal - OpacityMinVal)) * (opacityElement.DisplayValue - OpacityMinVal);
                }
            }

            RenderBoxElement(
                dc,
                medianPoint,
                innerHighPoint,
                innerLowPoint,
                outerHighPoint,
                outerLowPoint,
                opacity,
                pelsBarWidth,
                x1Offset
            );
        }

        // With no inner-high points, the cached extremes keep their previous values.
        if (!innerHighPoints.Any())
        {
            return;
        }

        // Extremes are taken over all valid elements, not only those drawn. The 0 defaults keep
        // zero inside the range. Example: inner highs up to 12 with no outer series give max 12,
        // and inner lows from 3 give min(3, 0) = 0.
        _maxValue = Math.Max(innerHighPoints.Max(e => e.DisplayValue), outerHighPoints?.Select(e => e.DisplayValue).DefaultIfEmpty(0).Max() ?? 0);
        _minValue = Math.Min(innerLowPoints.Select(e => e.DisplayValue).DefaultIfEmpty(0).Min(), outerLowPoints?.Select(e => e.DisplayValue).DefaultIfEmpty(0).Min() ?? 0);
    }

    /// <summary>
    /// Converts a render element to canvas coordinates by flipping the Y axis against the canvas
    /// height.
    /// </summary>
    private Point GetDisplayPoint(PlotRenderElement element, Size canvasSize)
    {
        return new Point(element.RenderXPos, canvasSize.Height - element.RenderYPos);
    }

    /// <summary>
    /// Returns null for a missing collection, so callers must use null-conditional access for the
    /// optional series.
    /// </summary>
    private List<PlotRenderElement> GetValidElements(IRenderElementCollection renderData)
    {
        if (renderData == null)
        {
            return null;
        }

        // Only the first series in the collection is used; its elements are filtered to
        // displayable ones and sorted by time.
        return renderData.AllSeries()[0].Elements
            .Where(e => e.ValidForDisplay)
            .OrderBy(e => e.DisplayTime)
            .ToList();
    }

    /// <summary>
    /// Builds a single-series render collection for each series. The three required series reuse
    /// their long-lived params, and each present optional series gets new params.
    /// </summary>
    private void InitializeRenderData(
        TupleSeries medianSeries,
        TupleSeries innerHiSeries,
        TupleSeries innerLoSeries,
        TupleSeries outerHiSeries,
        TupleSeries outerLoSeries,
        TupleSeries opacitySeries)
    {
        // The prepare time is stamped from the source manager's last update before conversion;
        // without a manager the previous stamp is kept.
        if (MedianDataSource.Manager != null)
        {
            MedianRenderRefParams.CurrentPrepareTime = MedianDataSource.Manager.LastUpdateTime;
        }

        MedianRenderData = new SingleSeriesRenderElementCollection
        {
            Series = MedianRenderRefParams.ConvertTupleList(medianSeries, true)
        };

        if (InnerHighDataSource.Manager != null)
        {
            InnerHighRenderRefParams.CurrentPrepareTime = InnerHighDataSource.Manager.LastUpdateTime;
        }

        InnerHighRenderData = new SingleSeriesRenderElementCollection
        {
            Series = InnerHighRenderRefParams.ConvertTupleList(innerHiSeries, true)
        };

        if (InnerLowDataSource.Manager != null)
        {
            InnerLowRenderRefParams.CurrentPrepareTime = InnerLowDataSource.Manager.LastUpdateTime;
        }

        InnerLowRenderData = new SingleSeriesRenderElementCollection
        {
            Series = InnerLowRenderRefParams.ConvertTupleList(innerLoSeries, true)
        };

        // When an optional series is null, its existing collection and params are left unchanged
        // rather than cleared.
        if (outerHiSeries != null)
        {
            OuterHighRenderRefParam = new RenderReferenceParams(this);
            if (OuterHighDataSource?.Manager != null)
            {
                OuterHighRenderRefParam.CurrentPrepareTime = OuterHighDataSource.Manager.LastUpdateTime;
            }

            OuterHighRenderData = new SingleSeriesRenderElementCollection
            {
                Series = OuterHighRenderRefParam.ConvertTupleList(outerHiSeries, true)
            };
        }

        if (outerLoSeries != null)
        {
            OuterLowRenderRefParam = new RenderReferenceParams(this);
            if (OuterLowDataSource?.Manager != null)
            {
                OuterLowRenderRefParam.CurrentPrepareTime = OuterLowDataSource.Manager.LastUpdateTime;
            }

            OuterLowRenderData = new SingleSeriesRenderElementCollection
            {
                Series = OuterLowRenderRefParam.ConvertTupleList(outerLoSeries, true)
            };
        }

        if (opacitySeries != null)
        {
            OpacityRenderRefParam = new RenderReferenceParams(this);
            if (OpacityDataSource?.Manager != null)
            {
                OpacityRenderRefParam.CurrentPrepareTime = OpacityDataSource.Manager.LastUpdateTime;
            }

            OpacityRenderData = new SingleSeriesRenderElementCollection
            {
                Series = OpacityRenderRefParam.ConvertTupleList(opacitySeries, true)
            };
        }
    }

    /// <summary>
    /// Narrows the bar to 70% of the smallest spacing between median points so adjacent bars do not
    /// touch.
    /// </summary>
    private void DetermineBarWidth()
    {
        // With padding disabled, the effective width is left as it is, including any value shrunk
        // by an earlier padded update.
        if (!EnablaBarPadding)
        {
            return;
        }

        // Starting again from the configured width lets the bar widen back when the data becomes
        // sparser.
        _barWidthSeconds = _configuredBarWidthSeconds;
        var minTimeInSeconds = GetMinimumDisplayTimeIntervalInSecond(MedianRenderData);
        // A non-positive spacing leaves the configured width unchanged.
        if (minTimeInSeconds <= 0)
        {
            return;
        }

        // Example: configured 3600 s with points 1800 s apart; 3600 > 1260, so the width becomes
        // 1260. With points 7200 s apart, 3600 is not above 5040, so it stays 3600. The cast
        // truncates any fraction.
        if (BarWidthSeconds > minTimeInSeconds * 0.7)
        {
            _barWidthSeconds = (long)(minTimeInSeconds * 0.7);
        }
    }

    /// <summary>
    /// Resamples each collection with its own reference params; only the median is passed true.
    /// Optional collections that were never built are skipped.
    /// </summary>
    private void ResampleData()
    {
        MedianRenderData.ResampleData(MedianRenderRefParams, true);
        InnerHighRenderData.ResampleData(InnerHighRenderRefParams, false);
        InnerLowRenderData.ResampleData(InnerLowRenderRefParams, false);
        OuterHighRenderData?.ResampleData(OuterHighRenderRefParam, false);
        OuterLowRenderData?.ResampleData(OuterLowRenderRefParam, false);
        OpacityRenderData?.ResampleData(OpacityRenderRefParam, false);
    }

    /// <summary>
    /// Draws one box. The body spans from the inner-high to the inner-low Y and is anchored at the
    /// inner-high point, so it covers the right span only when the high bound is at or above the
    /// low bound on screen.
    /// </summary>
    private void RenderBoxElement(
        DrawingContext dc,
        Point medianPoint,
        Point innerHiPoint,
        Point innerLoPoint,
        Point? outerHiPoint,
        Point? outerLoPoint,
        double opacity,
        double pelsBarWidth,
        double x1Offset
    )
    {
        //draw the body
        var bodyRect = new Rect(
            new(innerHiPoint.X + x1Offset, innerHiPoint.Y),
            new Size(pelsBarWidth, Math.Abs(innerHiPoint.Y - innerLoPoint.Y))
        );
        // Opacity wraps only the body fill and border; the median line and whiskers are always
        // drawn fully opaque.
        dc.PushOpacity(opacity);
        dc.DrawRectangle(FillBrush, LinePen, bodyRect);
        dc.Pop();

        // render median
        var lineStart = new Point(medianPoint.X + x1Offset, medianPoint.Y);
        var lineEnd = new Point(lineStart.X + pelsBarWidth, medianPoint.Y);
        dc.DrawLine(MedianLinePen, lineStart, lineEnd);

        // render outer bounds
        var middleOffset = lineStart.X + (pelsBarWidth / 2);
        // Whiskers run vertically through the bar centre, from each inner bound to its outer
        // point; a null point draws no whisker.
        if (outerHiPoint.HasValue)
        {
            lineStart = new(middleOffset, innerHiPoint.Y);
            lineEnd = new Point(middleOffset, outerHiPoint.Value.Y);
            dc.DrawLine(OuterHighLinePen, lineStart, lineEnd);
        }

        if (outerLoPoint.HasValue)
        {
            lineStart = new(middleOffset, innerLoPoint.Y);
            lineEnd = new Point(middleOffset, outerLoPoint.Value.Y);
            dc.DrawLine(OuterLowLinePen, lineStart, lineEnd);
        }
    }

    /// <summary>
    /// Applies a plot definition. base.SetPlot runs first, and only VerticalBoxPlot definitions
    /// copy the box-specific settings.
    /// </summary>
    public override void SetPlot(EcChartDefinition.Plot.Plot plot)
    {
        base.SetPlot(plot);
        var boxPlot = plot as VerticalBoxPlot;
        if (boxPlot == null)
        {
            return;
        }

        FillBrush = new SolidColorBrush(boxPlot.FillColourInColor);
        // Uses the public setter, so the configured width is reset too and DetermineBarWidth
        // starts from it.
        BarWidthSeconds = boxPlot.BarWidthSeconds;
        ValidityTimePoint = boxPlot.ValidityTimePoint;

        LineBrush = new SolidColorBrush(boxPlot.LineColourInColor);
        LineThickness = boxPlot.LineThickness;
        LinePen = new Pen(LineBrush, LineThickness);

        MedianLabel = boxPlot.MedianLabel;
        InnerHighLabel = boxPlot.InnerHighLabel;
        InnerLowLabel = boxPlot.InnerLowLabel;
        UseOuterHighMarker = boxPlot.UseOuterHighMarker;
        UseOuterLowMarker = boxPlot.UseOuterLowMarker;
        OuterHighLabel = boxPlot.OuterHighLabel;
        OuterLowLabel = boxPlot.OuterLowLabel;
        UseOpacity = boxPlot.UseOpacity;
        OpacityLabel = boxPlot.OpacityLabel;
        OpacityMinVal = boxPlot.OpacityMinVal;
        OpacityMaxVal = boxPlot.OpacityMaxVal;

        OuterLowLinePen = new Pen(
            new SolidColorBrush(boxPlot.OuterLowLineColourInColor),
            boxPlot.OuterLowLineThickness
        );

        OuterHighLinePen = new Pen(
            new SolidColorBrush(boxPlot.OuterHighLineColourInColor),
            boxPlot.OuterHighLineThickness
        );

        MedianLinePen = new Pen(
            new SolidColorBrush(boxPlot.MedianLineColourInColor),
            boxPlot.MedianLineThickness
        );

        // The extended-data flag is copied into each data source that is present; the median and
        // inner sources are required to be set.
        MedianDataSource.ShowExtendedData = ShowExtendedData;
        InnerHighDataSource.ShowExtendedData = ShowExtendedData;
        InnerLowDataSource.ShowExtendedData = ShowExtendedData;
        if (OuterHighDataSource != null)
        {
            OuterHighDataSource.ShowExtendedData = ShowExtendedData;
        }

        if (OuterLowDataSource != null)
        {
            OuterLowDataSource.ShowExtendedData = ShowExtendedData;
        }

        if (OpacityDataSource != null)
        {
            OpacityDataSource.ShowExtendedData = ShowExtendedData;
        }

        // Padding takes effect at the next DetermineBarWidth call, during the next render.
        EnablaBarPadding = boxPlot.EnableBarPadding;
    }

    /// <summary>
    /// Lays out the legend entry. It measures the row height, places the sample line on the centre
    /// of the first text row, sets each series label for the cursor position, and widens renderRect
    /// if the median text does not fit.
    /// </summary>
    public override void RenderSpecimen(
        ref Rect renderRect,
        double markerWidth,
        double specimenWidth,
        DateTime currentValidityTime,
        double currentXPos,
        Brush itemTxtBrush,
        DrawingContext dc,
        double fontSize)
    {
        // The sample text is measured only for its height, which sets the vertical spacing of the
        // specimen lines.
        var sampleFormattedText = GetNormalLegendFormattedText("Specimen Text", fontSize, itemTxtBrush);
        _sampleTextHeight = sampleFormattedText.Height;

        _specimenWidth = specimenWidth;
        var textTopStart = renderRect.Top + 1;

        // Centres the first sample line on the first text row.
        var lineYPOS = textTopStart + (_sampleTextHeight / 2);

        _medianLineStart = new Point(renderRect.Left, lineYPOS);
        _medianLineEnd = new Point(renderRect.Left + specimenWidth - 3, lineYPOS);
        _textPoint = new Point(renderRect.Left + 2 + specimenWidth, textTopStart);

        // Uses the same bar width and offset rules as HandleRenderPlot, so the cursor can be
        // mapped onto the bar it covers.
        var pelsBarWidth = PelsForSecondInterval((int)BarWidthSeconds);
        double x1Offset = 0;
        if (ValidityTimePoint == ValidityTimePointType.End)
        {
            x1Offset = -pelsBarWidth;
        }
        else if (ValidityTimePoint == ValidityTimePointType.Middle)
        {
            x1Offset = -pelsBarWidth / 2;
        }

        // Converts the cursor position over a bar's centre into that element's X. With End and a
        // 20 px bar, a cursor at 90, the centre of a bar spanning 80..100, gives 90 + 20 - 10 =
        // 100.
        var renderXPos = currentXPos - x1Offset - (pelsBarWidth / 2);

        var medianMessage = GetSpecimenString(MedianLabel, MedianRenderData, renderXPos);
        _medianText = GetNormalLegendFormattedText(medianMessage, fontSize, itemTxtBrush);

        var innerHighMessage = GetSpecimenString(InnerHighLabel, InnerHighRenderData, renderXPos);
        _innerHighText = GetNormalLegendFormattedText(innerHighMessage, fontSize, itemTxtBrush);

        var innerLowMessage = GetSpecimenString(InnerLowLabel, InnerLowRenderData, renderXPos);
        _innerLowText = GetNormalLegendFormattedText(innerLowMessage, fontSize, itemTxtBrush);

        // Optional texts are built only when their render data exists; once set, these fields are
        // not cleared here.
        if (OuterHighRenderData != null)
        {
            var outerHightMessage = GetSpecimenString(OuterHighLabel, OuterHighRenderData, renderXPos);
            _outerHighText = GetNormalLegendFormattedText(outerHightMessage, fontSize, itemTxtBrush);
        }

        if (OuterLowRenderData != null)
        {
            var outerLowMessage = GetSpecimenString(OuterLowLabel, OuterLowRenderData, renderXPos);
            _outerLowText = GetNormalLegendFormattedText(outerLowMessage, fontSize, itemTxtBrush);
        }

        if (OpacityRenderData != null)
        {
            var opacityMessage = GetSpecimenString(OpacityLabel, OpacityRenderData, renderXPos);
            _opacityText = GetNormalLegendFormattedText(opacityMessage, fontSize, itemTxtBrush);
        }

        // Only the median text width is used to grow the rectangle; the other rows are not
        // measured here.
        var requiredRectWidth = specimenWidth + 2 + _medianText.Width;
        if (requiredRectWidth > renderRect.Width)
        {
            renderRect.Width = requiredRectWidth;
        }
    }

    /// <summary>
    /// Builds "label:(time) = valueunit" for the element under the given X, searching within one
    /// bar width in pixels.
    /// </summary>
    private string GetSpecimenString(string labelString, IRenderElementCollection renderData, double currentXPos)
    {
        var xElement = renderData?.PointForXPos(currentXPos, PelsForSecondInterval((int)BarWidthSeconds), false);
        // A missing collection, no element at that position or a null value all show as "label: -
        // ".
        if (xElement == null || xElement.IsNullValue)
        {
            return labelString + ": - ";
        }

        var timeStampString = GetLegendTimestampString(xElement.RenderTime, true);
        var theUnit = DependentScale.GetAxisUnit().Symbol;
        // Shows the element's MaxVal in ValueRenderFormat, followed by the dependent axis unit
        // symbol.
        return $"{labelString}:({timeStampString}) = {xElement.MaxVal.ToString(ValueRenderFormat)}{theUnit}";
    }

    /// <summary>
    /// Three rows are always present: median, inner high and inner low; each built optional text
    /// adds one row.
    /// </summary>
    public override int GetSpecimenElementCount()
    {
        var itemCount = 3;
        if (_outerHighText != null)
        {
            itemCount += 1;
        }

        if (_outerLowText != null)
        {
            itemCount += 1;
        }

        if (_opacityText != null)
        {
            itemCount += 1;
        }

        return itemCount;
    }

    /// <summary>
    /// Draws the rows laid out by RenderSpecimen. It moves _textPoint down as it goes, so each call
    /// must follow a fresh RenderSpecimen to start at the top.
    /// </summary>
    public override void DrawSpecimenComponent(DrawingContext dc)
    {
        dc.DrawLine(MedianLinePen, _medianLineStart, _medianLineEnd);
        dc.DrawText(_medianText, _textPoint);

        var xline1 = _medianLineStart.X;
        var xline2 = _medianLineEnd.X;
        // Sample lines step down by 1.5 sample heights per row, while texts step down by the
        // previous text's height plus 1.
        var yline = _medianLineStart.Y + (_sampleTextHeight * 1.5);

        // Update offset by the height of the rendered text
        _textPoint.Y += _medianText.Height + 1;
        // The inner-high and inner-low rows reuse the median pen because the body bounds have no
        // pen of their own.
        dc.DrawLine(MedianLinePen, new(xline1, yline), new(xline2, yline));
        dc.DrawText(_innerHighText, _textPoint);

        yline += _sampleTextHeight * 1.5;
        _textPoint.Y += _innerHighText.Height + 1;
        dc.DrawLine(MedianLinePen, new(xline1, yline), new(xline2, yline));
        dc.DrawText(_innerLowText, _textPoint);

        // Each optional row advances both the line and the text position only when its text
        // exists, so rows stay packed without gaps.
        if (_outerHighText != null)
        {
            yline += _sampleTextHeight * 1.5;
            _textPoint.Y += _innerLowText.Height + 1;
            dc.DrawLine(OuterHighLinePen, new(xline1, yline), new(xline2, yline));
            dc.DrawText(_outerHighText, _textPoint);
        }

        if (_outerLowText != null)
        {
            yline += _sampleTextHeight * 1.5;
            // From this row on, the text advances by the sample height rather than the previous
            // text's height.
            _textPoint.Y += _sampleTextHeight + 1;
            dc.DrawLine(OuterLowLinePen, new(xline1, yline), new(xline2, yline));
            dc.DrawText(_outerLowText, _textPoint);
        }

        // The opacity row uses the body outline pen.
        if (_opacityText == null)
        {
            return;
        }

        yline += _sampleTextHeight * 1.5;
        _textPoint.Y += _sampleTextHeight + 1;
        dc.DrawLine(LinePen, new(xline1, yline), new(xline2, yline));
        dc.DrawText(_opacityText, _textPoint);
    }
}
