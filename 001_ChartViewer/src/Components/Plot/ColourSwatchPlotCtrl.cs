/*
 * Draws a plot as a row of coloured rectangles, one for each valid, in-range render element, each
 * filled from the range bucket that holds the element's value. SetPlot builds BucketList from the
 * plot definition's range bands, and both RenderPlot and GetBrush look values up in it.
 * RenderSpecimen builds the legend label for a cursor position and stores the swatch brush and
 * layout in fields. DrawSpecimenComponent then paints from those fields, so it depends on
 * RenderSpecimen having run first.
 */
using System.Windows;
using System.Windows.Media;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using RenderElement = ChartViewer.Components.Plot.PlotRenderElement;
using System;
#pragma warning disable 1591

namespace ChartViewer.Components.Plot;

public class ColourSwatchPlotCtrl : BaseSwatchPlotCtrl
{
    /// <summary>
    /// Maps values to brushes; SetPlot assigns a new list when it receives a ColourSwatchPlot
    /// definition.
    /// </summary>
    public RangeBucketList BucketList { get; set; }

    public bool ShowSwatchKey { get; set; } = true;

    public AxisPositionType SwatchKeyLocation { get; set; } = AxisPositionType.Right;
    /// <summary>
    /// Swatch fill chosen by the latest RenderSpecimen call and later painted by
    /// DrawSpecimenComponent; white when no value was found.
    /// </summary>
    private Brush _specimenBrush;

    public ColourSwatchPlotCtrl()
    {
        RenderRefParams = new RenderReferenceParams(this);
    }

    public override void RenderPlot(DrawingContext dc, Size canvasSize)
    {
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        Rect mainRect = new Rect(new Point(0, 0), canvasSize);
        // The clip pushed here is popped at the end of the method, so rectangles are cut off at
        // the canvas edges.
        dc.PushClip(new RectangleGeometry(mainRect));

        LinePen = new Pen(LineBrush, LineThickness);

        if (PlotCanvas != null)
        {
            RenderOptions.SetEdgeMode(PlotCanvas, EdgeMode.Aliased);
        }

        UpdateRenderData();
        ValueDataSource.GetPrimaryDataSeries(GetCommonRange());

        // The int cast drops fractional seconds before converting to pixels, so 59.9 seconds is
        // treated as 59.
        double plotSegmentWidth = PelsForSecondInterval(((int)SegmentWidthSeconds));
        double widthOffset = 0;

        // The offset decides which edge the element's x position marks: with a 20 px segment, End
        // starts the rectangle at x-20, MidPoint at x-10, and any other setting at x.
        if (ValidityTimePoint == ValidityTimePointType.End)
        {
            widthOffset = -plotSegmentWidth;
        }
        else if (ValidityTimePoint == ValidityTimePointType.MidPoint)
        {
            widthOffset = -plotSegmentWidth / 2;
        }

        // special case for plot segment height..
        double segYTop = (canvasSize.Height / 2) - (SegmentHeight / 2);
        //negative values will ruin the plot when growing the height of the segments.. so we use 0
        if (segYTop < 0)
        {
            segYTop = 0;
        }
        // The height is capped at the canvas height: with a 40 px canvas and SegmentHeight 60,
        // segYTop becomes -10, is clamped to 0, and the rectangle is 40 px tall, filling the
        // canvas.
        double segHeight = SegmentHeight < canvasSize.Height ? SegmentHeight : canvasSize.Height;

        // Only the first series is drawn.
        foreach (RenderElement element in RenderData!.AllSeries()[0].Elements)
        {
            if (element.ValidForDisplay && IsElementInRange(element))
            {
                Rect rect = new Rect(new Point(element.RenderXPos + widthOffset, segYTop), new Size(plotSegmentWidth, segHeight));

                // The lookup uses the data source's database unit of measure.
                RangeBucket bucket = BucketList.GetBucketForValue(element.DisplayValue, ValueDataSource.DatabaseUnitOfMeasure);
                dc.DrawRectangle(bucket.Brush, LinePen, rect);
            }
        }
        //Finish rendering.
        dc.Pop();
    }

    public override void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth, DateTime currentValidityTime, double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize)
    {
        try
        {
            double widthOffset = 0;
            double plotSegmentWidth = PelsForSecondInterval(((int)SegmentWidthSeconds));

            if (ValidityTimePoint == ValidityTimePointType.End)
            {
                widthOffset = -plotSegmentWidth;
            }
            else if (ValidityTimePoint == ValidityTimePointType.MidPoint)
            {
                widthOffset = -plotSegmentWidth / 2;
            }

            // Undoes the offset and moves to the segment centre: at the start setting with 20 px
            // segments, a cursor at 100 searches at 90, with the tolerance widened by one segment
            // width.
            double searchXPos = currentXPos - widthOffset - (plotSegmentWidth / 2);
            IXPosElement current = RenderData?.PointForXPos(searchXPos, markerWidth + plotSegmentWidth, false);

            string labelString = Label + ": - ";
            _specimenBrush = Brushes.White;

            // When no element is found or its value is null, the label stays "Label: - " and the
            // swatch stays white.
            if (current != null && !current.IsNullValue)
            {
                string timeStr = GetLegendTimestampString(current.RenderTime, true);
                string unit = DependentScale.GetAxisUnit().Symbol;

                // With all series shown, the label gives Hi and Lo, and the swatch colour comes
                // from the high value.
                if (ShowAllSeries)
                {
                    labelString = $"{Label}: ({timeStr}) = Hi: {current.MaxVal.ToString(ValueRenderFormat)}{unit}, Lo: {current.MinVal.ToString(ValueRenderFormat)}{unit}";
                    _specimenBrush = GetBrush(current.MaxVal);
                }
                else
                {
                    labelString = $"{Label}: ({timeStr}) = {current.SingleVal.ToString(ValueRenderFormat)}{unit} ";
                    _specimenBrush = GetBrush(current.SingleVal);
                }
            }

            _labelText = GetNormalLegendFormattedText(labelString, fontSize, itemTxtBrush);
            double top = renderRect.Top;
            // The text begins 2 px to the right of the swatch; the bar is 3 px narrower than
            // specimenWidth and as tall as the text.
            double left = renderRect.Left + 2.0 + specimenWidth;
            _textPoint = new Point(left, top);

            //compute bar box coords
            _rectBar = new Rect(new Point(renderRect.Left, top), new Size(specimenWidth - 3.0, _labelText.Height));

            double maxWidth = specimenWidth + 2.0 + _labelText.Width;
            // renderRect is passed by ref and only ever widened, so the caller sees the widest
            // label.
            if (maxWidth > renderRect.Width)
            {
                renderRect.Width = maxWidth;
            }
        }
        catch (Exception ex)
        {
            var log = ServiceLocator.Current.GetInstance<ILoggingService>();
            log?.LogException(ex, "Error retrieving scrub data for opacity plot: ");
        }
    }

    public override void DrawSpecimenComponent(DrawingContext dc)
    {
        DrawSpecimenComponent(dc, _specimenBrush);
    }

    private Brush GetBrush(double yValue)
    {
        return BucketList.GetBucketForValue(yValue, ValueDataSource.DatabaseUnitOfMeasure).Brush;
    }

    public override void SetPlot(EcChartDefinition.Plot.Plot plot)
    {
        base.SetPlot(plot);

        // Other plot types keep only the base settings and leave the swatch properties unchanged.
        if (plot is not ColourSwatchPlot scrubPlot)
        {
            return;
        }

        ShowSwatchKey = scrubPlot.ShowSwatchKey;
        SwatchKeyLocation = scrubPlot.SwatchKeyLocation;
        // Each call replaces the bucket list instead of adding to it.
        BucketList = new RangeBucketList();
        BucketList.BuildBucketList(scrubPlot.RangeBands);
    }
}
