/*
 * Draws a numeric time series as vertical bars on a WPF DrawingContext: one filled rectangle per
 * displayable point, or, when several series are shown, a 10th to 90th percentile box with a mean
 * line per point. SetPlot copies colours, widths and timing options from the chart definition.
 * RenderPlot refreshes the render data, narrows the bar width to the data spacing, then hands off
 * to single- or multi-series drawing. Legend output comes in two steps: RenderSpecimen stores the
 * label text and bar rectangle in fields, and DrawSpecimenComponent draws those fields, so it must
 * run after RenderSpecimen.
 */
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.ServiceLocation;

namespace ChartViewer.Components.Plot
{
    public class VerticalBarPlotCtrl : BaseNumericPlotCtrl
    {
        public double AccumulationIntervalSeconds { get; set; }
        public bool ShowAccumulationInterval { get; set; }
        public AccumulationIntervalModeType AccumulationIntervalMode { get; set; }
        public Brush LineBrush { get; set; } = Brushes.Black;
        public double LineThickness { get; set; } = 1;
        protected Pen LinePen { get; set; } = new Pen(Brushes.Black, 1);
        public Brush FillBrush { get; set; } = Brushes.Green;
        /// <summary>
        /// Working bar width, which DetermineBarWidth may shrink; _configuredBarWidthSeconds keeps
        /// the value last assigned through BarWidthSeconds so each render can start again from it.
        /// </summary>
        private long _barWidthSeconds = 3600;
        private long _configuredBarWidthSeconds = 3600;
        /// <summary>
        /// Assigning the property resets both the working and the configured width;
        /// DetermineBarWidth writes only the working field.
        /// </summary>
        public long BarWidthSeconds { get => _barWidthSeconds; set { _barWidthSeconds = value; _configuredBarWidthSeconds = value; } }
        public bool EnableBarPadding { get; set; } = true;
        public ValidityTimePointType ValidityTimePoint { get; set; } = ValidityTimePointType.RIGHT;
        public long PlotShiftSeconds { get; set; } = 0;

        public VerticalBarPlotCtrl()
        {
            RenderRefParams = new RenderReferenceParams(this);
        }
        public override void RenderPlot(DrawingContext dc, Size canvasSize)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }

            // Both scales and a data source are needed to map values to pixels, so the whole plot
            // is skipped without them.
            if (CommonScale == null || DependentScale == null)
            {
                return;
            }

            if (ValueDataSource == null)
            {
                return;
            }

            var renderArea = new Rect(new Point(0, 0), canvasSize);
            // The clip is popped after the try/catch, so it is removed even when rendering throws
            // and the error is only logged.
            dc.PushClip(new RectangleGeometry(renderArea));

            try
            {
                // Render data must be refreshed first, because DetermineBarWidth measures the
                // minimum time interval of that data.
                UpdateRenderData();
                DetermineBarWidth();

                LinePen = new Pen(LineBrush, LineThickness);
                
                if (PlotCanvas != null)
                {
                    RenderOptions.SetEdgeMode(PlotCanvas, EdgeMode.Unspecified);
                }

                // The percentile view is only used when ShowAllSeries is set and more than one
                // series exists; otherwise the single-value bars are drawn.
                if (ShowAllSeries && ValueDataSource.AllDataSeries.Count > 1)
                {
                    RenderMultiSeriesPlot(dc, canvasSize);
                }
                else
                {
                    RenderSingleSeriesPlot(dc, canvasSize);
                }
            }
            catch (Exception exc)
            {
                var loggerService = ServiceLocator.Current.GetInstance<ILoggingService>();
                loggerService?.LogException(exc, "Error rendering plot for bar plot: ");
            }
            
            dc.Pop();
        }

        public void RenderSingleSeriesPlot(DrawingContext dc, Size canvasSize)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }

            var renderArea = new Rect(new Point(0, 0), canvasSize);
            // A second clip nested inside RenderPlot's clip; it is balanced by the Pop at the end
            // of this method.
            dc.PushClip(new RectangleGeometry(renderArea));

            LinePen = new Pen(LineBrush, LineThickness);
            
            if (PlotCanvas != null)
            {
                RenderOptions.SetEdgeMode(PlotCanvas, EdgeMode.Unspecified);
            }
            
            // A null default interval becomes 0 through GetValueOrDefault in the accumulation
            // calls below.
            var timeInterval = GetDefaultTimeInterval();
            if (ShowAccumulationInterval)
            {
                switch (AccumulationIntervalMode)
                {
                    case AccumulationIntervalModeType.DIVISOR:
                        // In divisor mode the bar width is re-capped against the accumulation
                        // interval, and only when the data changed. Unlike the parameterless call,
                        // this does not restore the configured width first. Example: width 3600 s
                        // with a 900 s accumulation gives 720 s.
                        var anyUpdate = UpdateRenderDataForDivisor(timeInterval.GetValueOrDefault(), AccumulationIntervalSeconds);
                        if (anyUpdate)
                        {
                            DetermineBarWidth(AccumulationIntervalSeconds);
                        }
                        break;
                    // Accumulate-up mode changes the data but leaves the bar width as it is.
                    case AccumulationIntervalModeType.ACCMULATE_UP:
                        UpdateRenderDataForAccumulateUp(timeInterval.GetValueOrDefault(), AccumulationIntervalSeconds);
                        break;
                }
            }
            

            var pelsBarWidth = PelsForSecondInterval((int)BarWidthSeconds);
            // The element perimeter is one pixel wider than the bar, with a floor of 3 pixels: a
            // 10 px bar gives 11, and a 1 px bar gives 3.
            RenderRefParams.CurrentElementPerimeter = Math.Max(pelsBarWidth + 1, 3);
            
            // The offset moves each bar's left edge relative to its data x. RIGHT ends the bar at
            // the point, CENTRE centres it, and any other value starts it at the point. Example: a
            // 20 px bar gives -20 or -10. A 5 px plot shift then makes these -15 or -5.
            double x1Offset = 0;
            if (ValidityTimePoint == ValidityTimePointType.RIGHT)
            {
                x1Offset = -1 * pelsBarWidth;
            }
            else if (ValidityTimePoint == ValidityTimePointType.CENTRE)
            {
                x1Offset = -1 * pelsBarWidth / 2;
            }

            if (PlotShiftSeconds != 0)
            {
                var pelsShift = PelsForSecondInterval((int)PlotShiftSeconds);
                x1Offset += pelsShift;
            }

            foreach (var xPosElem in RenderData.AllXPosElements())
            {
                if (!xPosElem.ValidForDisplay)
                {
                    continue;
                }

                //ignore small value
                if (IgnoreSmallValues && Math.Abs(xPosElem.SingleVal) < SmallValueTolerance)
                {
                    continue;
                }

                // Y positions are measured from the bottom, while WPF y grows downward, so they
                // are flipped against the canvas height.
                var point = new Point(xPosElem.RenderXPos, canvasSize.Height - xPosElem.SingleYPos);

                RenderElement(point, canvasSize, x1Offset, pelsBarWidth, dc);
            }

            dc.Pop();
        }

        private void RenderElement(Point point, Size canvasSize, double x1Offset, double pelsBarWidth, DrawingContext dc)
        {
            // Clamp height to account for data exceeding the scale
            var height = point.Y;
            if (height < 0)
            {
                height = 0;
            }
            
            // Ignore marker if it would be clipped away entirely due to the scale
            if (canvasSize.Height - height < LowPadding)
            {
                return;
            }

            var centreXPos = point.X + x1Offset;
            // The bar's bottom sits LowPadding above the canvas bottom. Example: canvas 200, top
            // 50, LowPadding 4 gives a rectangle at y 50 with height 146.
            var singleElem = new Rect(
                centreXPos,
                height,
                pelsBarWidth,
                canvasSize.Height - (height + LowPadding));
            
            dc.DrawRectangle(FillBrush, LinePen, singleElem);
        }

        /// <summary>
        /// Uses the same horizontal offset rules as the single-series path. It pushes no clip of
        /// its own and relies on the clip set in RenderPlot.
        /// </summary>
        private void RenderMultiSeriesPlot(DrawingContext dc, Size canvasSize)
        {

            var pelsBarWidth = PelsForSecondInterval((int)BarWidthSeconds);
            var x1Offset = 0.0;
            if (ValidityTimePoint == ValidityTimePointType.RIGHT)
            {
                x1Offset = -1 * pelsBarWidth;
            }
            else if (ValidityTimePoint == ValidityTimePointType.CENTRE)
            {
                x1Offset = -1 * pelsBarWidth / 2;
            }

            if (PlotShiftSeconds != 0)
            {
                var pelsShift = PelsForSecondInterval((int)PlotShiftSeconds);
                x1Offset += pelsShift;
            }

            var dashLinePen = new Pen(Brushes.Black, 2);

            foreach (var xPosElem in RenderData.AllXPosElements())
            {
                if (!xPosElem.ValidForDisplay)
                {
                    continue;
                }

                //ignore small value
                if (IgnoreSmallValues && Math.Abs(xPosElem.SingleVal) < SmallValueTolerance)
                {
                    continue;
                }

                var x1Pos = xPosElem.RenderXPos + x1Offset;
                var x2Pos = x1Pos + pelsBarWidth;
                var meanYPos = canvasSize.Height - xPosElem.MeanYPos;
                var percTenYPos = canvasSize.Height - xPosElem.GetPercentileYPos(90);
                var percZeroYPos = canvasSize.Height - xPosElem.GetPercentileYPos(10);

                // The box spans from the 90th percentile y to the 10th percentile y. Rect built
                // from two points normalises the corners, so their order does not matter.
                var multiSeriesRect = new Rect(new Point(x1Pos, percTenYPos), new Point(x2Pos, percZeroYPos));

                dc.DrawRectangle(FillBrush, LinePen, multiSeriesRect);

                var meanPoint1 = new Point(x1Pos, meanYPos);
                var meanPoint2 = new Point(x2Pos, meanYPos);
                // The mean is drawn as a horizontal line across the full bar width with a black
                // 2-pixel pen.
                dc.DrawLine(dashLinePen, meanPoint1, meanPoint2);
            }

        }

        /// <summary>
        /// Fields shared between RenderSpecimen, which fills them, and DrawSpecimenComponent, which
        /// draws them.
        /// </summary>
        private Point _textPoint;

        private Rect _rectBar;

        FormattedText _labelText;
        public override void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth, DateTime currentValidityTime, double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize)
        {

            try
            {
                var pelsBarWidth = PelsForSecondInterval((int)BarWidthSeconds);
                var x1Offset = 0.0;
                if (ValidityTimePoint == ValidityTimePointType.RIGHT)
                {
                    x1Offset = -1 * pelsBarWidth;
                }
                else if (ValidityTimePoint == ValidityTimePointType.CENTRE)
                {
                    x1Offset = -1 * pelsBarWidth / 2;
                }

                if (PlotShiftSeconds != 0)
                {
                    var pelsShift = PelsForSecondInterval((int)PlotShiftSeconds);
                    x1Offset += pelsShift;
                }

                // Reverses the bar offset so that a cursor over a bar's centre maps back to that
                // point's data x. The lookup tolerance is the marker width plus one bar width.
                var actualXPos = currentXPos - x1Offset - pelsBarWidth / 2;
                var internalElem = RenderData?.PointForXPos(actualXPos, markerWidth + pelsBarWidth, false);

                // Shown as-is when no valid, non-null point lies near the cursor.
                var displayText = $"{Label}: - ";
                if (internalElem != null && !internalElem.IsNullValue && internalElem.ValidForDisplay)
                {
                    var dateString = GetLegendTimestampString(internalElem.RenderTime, true);
                    var valueSuffix = DependentScale.GetAxisUnit().Symbol;
                    // The percentile text mirrors the multi-series drawing: mean, 90th and 10th
                    // percentile, followed by the axis unit.
                    if (ShowAllSeries)
                    {
                        displayText = $"{Label}: ({dateString}) = Mn: {internalElem.MeanVal.ToString(ValueRenderFormat)}, 90pct: {internalElem.GetPercentileVal(90).ToString(ValueRenderFormat)}, 10pct: {internalElem.GetPercentileVal(10).ToString(ValueRenderFormat)} ({valueSuffix})  ";

                    }
                    else
                    {
                        displayText = $"{Label}: ({dateString}) = {internalElem.SingleVal.ToString(ValueRenderFormat)}{valueSuffix} ";
                    }
                }

                _labelText = GetNormalLegendFormattedText(displayText, fontSize, itemTxtBrush);

                var yPos = renderRect.Top;
                // The text starts 2 px to the right of the specimen area. The sample bar is 3 px
                // narrower than that area and as tall as the text.
                var xPos = renderRect.Left + 2 + specimenWidth;

                _textPoint = new Point(xPos, yPos);

                _rectBar = new Rect(new Point(renderRect.Left, yPos), new Size(specimenWidth - 3, _labelText.Height));

                var specimenComponentWidth = specimenWidth + 2 + _labelText.Width;
                // renderRect is passed by reference, so widening it here tells the caller how much
                // room the legend entry needs.
                if (specimenComponentWidth > renderRect.Width)
                {
                    renderRect.Width = specimenComponentWidth;
                }
            }
            catch (Exception exc)
            {
                // Errors during legend lookup are only logged, so a failure leaves the fields from
                // the previous call in place.
                var loggerService = ServiceLocator.Current.GetInstance<ILoggingService>();
                loggerService?.LogException(exc, "Error retrieving scrub data for bar plot: ");
            }

        }

        public override void DrawSpecimenComponent(DrawingContext dc)
        {
            dc.DrawRectangle(FillBrush, LinePen, _rectBar);

            dc.DrawText(_labelText, _textPoint);
        }

        public override void SetPlot(EcChartDefinition.Plot.Plot plot)
        {
            // Common plot settings come from the base class; bar-specific settings are applied
            // only when the definition is a VerticalBarPlot.
            base.SetPlot(plot);

            if (plot is VerticalBarPlot vertBarPlot)
            {
                LineBrush = new SolidColorBrush(vertBarPlot.LineColourInColor);

                // Going through the property also resets the configured width that
                // DetermineBarWidth restores from.
                BarWidthSeconds = vertBarPlot.BarWidthSeconds;

                Label = vertBarPlot.Label;

                FillBrush = new SolidColorBrush(vertBarPlot.FillColourInColor);

                LineThickness = vertBarPlot.LineThickness;

                ValidityTimePoint = vertBarPlot.ValidityTimePoint;
                
                PlotShiftSeconds = vertBarPlot.PlotShiftSeconds;

                EnableBarPadding = vertBarPlot.EnableBarPadding;

                ShowAccumulationInterval = vertBarPlot.ShowAccumulationInterval;
                AccumulationIntervalSeconds = vertBarPlot.AccumulationIntervalSeconds;
                AccumulationIntervalMode = vertBarPlot.AccumulationIntervalType;
            }

        }

        /// <summary>
        /// Caps the bar width at 80% of a time interval so that neighbouring bars leave a gap. With
        /// no argument, the width is first reset to the configured value and the interval is taken
        /// from the render data. A non-positive interval leaves the configured width unchanged.
        /// </summary>
        private void DetermineBarWidth(double? minTimeInterval = null)
        {

            // With padding disabled the width is not recalculated here at all.
            if (EnableBarPadding == false)
            {
                return;
            }

            if (minTimeInterval == null)
            {
                _barWidthSeconds = _configuredBarWidthSeconds;
                minTimeInterval = GetMinimumDisplayTimeIntervalInSecond(RenderData);
                if (minTimeInterval.GetValueOrDefault() <= 0)
                {
                    return;
                }
            }

            // Example: a configured width of 3600 s with points 1800 s apart becomes 1440 s. The
            // cast to long drops any fraction.
            if (BarWidthSeconds > minTimeInterval * 0.8)
            {
                _barWidthSeconds = (long)(minTimeInterval * 0.8).Value;
            }
        }
    }
}
