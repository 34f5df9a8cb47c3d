/*
 * Draws a numeric series as a row of rectangular swatches whose opacity encodes each value between
 * MinimumValue and MaximumValue, and provides the legend specimen. RenderPlot sizes each bar from
 * SegmentWidthSeconds and refreshes the render data. It then uses the split high/low drawing when
 * all series are shown and more than one exists, and one bar per element otherwise. Bars shift
 * left by their full or half width when the validity time marks the end or middle of a segment.
 * RenderSpecimen applies the reverse shift to find the element under the cursor. SetPlot copies
 * the fill and the value range from an OpacityPlot definition.
 */
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.Windows;
using System.Windows.Media;


namespace ChartViewer.Components.Plot
{
    public class OpacityPlotCtrl : BaseSwatchPlotCtrl
    {
        public Brush FillBrush { get; set; } = Brushes.Black;
        public double MinimumValue { get; set; } = 0.0;
        public double MaximumValue { get; set; } = 100.0;

        public OpacityPlotCtrl()
        {
            // RenderPlot writes the bar width and the accumulation flag into these parameters
            // before refreshing the render data.
            RenderRefParams = new RenderReferenceParams(this);
        }

        public override void RenderPlot(DrawingContext dc, Size canvasSize)
        {
            try
            {
                // These guards sit inside the try and return before PushClip, so they need no Pop.
                if (Visibility != Visibility.Visible) return;
                if (CommonScale == null || DependentScale == null) return;
                if (ValueDataSource == null) return;

                var bounds = new Rect(new Point(0, 0), canvasSize);
                dc.PushClip(new RectangleGeometry(bounds));

                LinePen = new Pen(LineBrush, LineThickness);

                if (PlotCanvas != null)
                {
                    RenderOptions.SetEdgeMode(PlotCanvas, EdgeMode.Unspecified);
                }

                // SegmentWidthSeconds is truncated to whole seconds before conversion to pels. The
                // result sets both the bar width and the element perimeter.
                var pelsBarWidth = PelsForSecondInterval((int) SegmentWidthSeconds);

                RenderRefParams.CurrentElementPerimeter = pelsBarWidth;
                // Values are never accumulated for this plot, whatever the base settings are.
                RenderRefParams.UseAccumulation = false;

                UpdateRenderData();
                // With a single data series the split drawing adds nothing, so the primary bars
                // are used even when ShowAllSeries is set.
                if (ShowAllSeries && ValueDataSource.AllDataSeries.Count > 1)
                {
                    RenderMultiSeriesPlot(dc, canvasSize, pelsBarWidth);

                }
                else
                {
                    RenderPrimarySeriesPlot(dc, canvasSize, pelsBarWidth);
                }
                dc.Pop();
            }
            catch (Exception e)
            {
                // Log the error
                var logSvc = ServiceLocator.Current.GetInstance<ILoggingService>();
                logSvc?.LogException(e, $"Error rendering plot for Opacity plot: ");
            }
        }

        private void RenderPrimarySeriesPlot(DrawingContext dc, Size canvasSize, double pelsBarWidth)
        {
            try
            {
                double offSet = 0; //Validity time indicates start by default
                // With a 12-pel bar, End shifts the bar left by 12 and Middle by 6. The bar then
                // covers the interval that ends at, or is centred on, RenderXPos.
                if (ValidityTimePoint == ValidityTimePointType.End) offSet = -pelsBarWidth;
                else if (ValidityTimePoint == ValidityTimePointType.Middle) offSet = -pelsBarWidth / 2.0;

                var valueRange = MaximumValue - MinimumValue;
                // This factor maps the range onto 0..1: a minimum of 0 and a maximum of 100 give
                // 0.01.
                var valueMuliplier = 1.0 / valueRange;

                // Precalc these values
                var baseY = (canvasSize.Height / 2.0) - (SegmentHeight / 2.0);
                // Bars run from the top of the canvas down to SegmentHeight, capped at the canvas
                // height.
                baseY = (SegmentHeight < canvasSize.Height) ? SegmentHeight : canvasSize.Height;

                foreach (var renderElement in RenderData.AllXPosElements())
                {
                    if (!renderElement.ValidForDisplay) continue;

                    // Calculate the point for the atmospheric data value 
                    var barX = renderElement.RenderXPos + offSet;
                    var topLeft = new Point(barX, 0d);
                    var bottomRight = new Point(topLeft.X + pelsBarWidth, baseY);
                    var bounds = new Rect(topLeft, bottomRight);
                    // The value is passed through LimitValue with the range bounds and then
                    // scaled: with a 0–100 range, a result of 25 gives opacity 0.25.
                    var logValue = LimitValue(renderElement.SingleVal, MinimumValue, MaximumValue);
                    var mulitiplied = valueMuliplier * (logValue - MinimumValue);

                    // The opacity applies to both the fill and the outline. It is popped after
                    // each bar so it does not compound across bars.
                    dc.PushOpacity(mulitiplied);
                    dc.DrawRectangle(FillBrush, LinePen, bounds);
                    dc.Pop();
                }
            }
            catch (Exception e)
            {
                // Log the error
                var logSvc = ServiceLocator.Current.GetInstance<ILoggingService>();
                logSvc?.LogException(e, $"Error retrieving scrub data for Opacity plot: ");
            }
        }

        /// <summary>
        /// Each bar is split along its diagonal from top-right to bottom-left. The upper-left
        /// triangle's opacity comes from MaxVal and the lower-right triangle's from MinVal, so one
        /// swatch shows both extremes.
        /// </summary>
        private void RenderMultiSeriesPlot(DrawingContext dc, Size canvasSize, double pelsBarWidth)
        {
            double offSet = 0; //Validity time indicates start by default
            if (ValidityTimePoint == ValidityTimePointType.End) offSet = -pelsBarWidth;
            else if (ValidityTimePoint == ValidityTimePointType.Middle) offSet = -pelsBarWidth / 2.0;

            var valueRange = MaximumValue - MinimumValue;
            var valueMuliplier = 1.0 / valueRange;

            // Precalc these values
            var baseY = (canvasSize.Height / 2.0) - (SegmentHeight / 2.0);
            baseY = (SegmentHeight < canvasSize.Height) ? SegmentHeight : canvasSize.Height;

            foreach (var renderElement in RenderData.AllXPosElements())
            {
                if (!renderElement.ValidForDisplay) continue;

                // Calculate the point for the atmospheric data value 
                var barX = renderElement.RenderXPos + offSet;
                var topLeftHigh = new Point(barX, 0);
                var topRightHigh = new Point(topLeftHigh.X + pelsBarWidth, 0);
                var bottomLeftLow = new Point(topLeftHigh.X, baseY);
                var bottomRightLow = new Point(topLeftHigh.X + pelsBarWidth, baseY);

                var sgHigh = new StreamGeometry();
                using (StreamGeometryContext ctx = sgHigh.Open())
                {
                    // The upper triangle runs top-left, bottom-left, top-right and is closed back
                    // to its start.
                    ctx.BeginFigure(topLeftHigh, isFilled: true, isClosed: true); // Start point
                    var pointsHigh = new PointCollection {bottomLeftLow, topRightHigh};
                    ctx.PolyLineTo(pointsHigh, isStroked: true, isSmoothJoin: true);
                }

                // A frozen geometry cannot be changed afterwards, which lets WPF skip change
                // tracking for it.
                sgHigh.Freeze();
                var logHighValue = LimitValue(renderElement.MaxVal, MinimumValue, MaximumValue);
                var mulitipliedHigh = valueMuliplier * (logHighValue - MinimumValue);
                dc.PushOpacity(mulitipliedHigh);
                dc.DrawGeometry(FillBrush, LinePen, sgHigh);
                dc.Pop();


                var sgLow = new StreamGeometry();
                using (StreamGeometryContext ctx = sgLow.Open())
                {
                    // The lower triangle runs top-right, bottom-left, bottom-right, sharing the
                    // diagonal with the upper one.
                    ctx.BeginFigure(topRightHigh, isFilled: true, isClosed: true); // Start point
                    var pointsLow = new PointCollection {bottomLeftLow, bottomRightLow};
                    ctx.PolyLineTo(pointsLow, isStroked: true, isSmoothJoin: true);
                }
                sgLow.Freeze();
                var logLowValue = LimitValue(renderElement.MinVal, MinimumValue, MaximumValue);
                var mulitipliedLow = valueMuliplier * (logLowValue - MinimumValue);
                dc.PushOpacity(mulitipliedLow);
                dc.DrawGeometry(FillBrush, LinePen, sgLow);
                dc.Pop();
            }
        }

        public override void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth, DateTime currentValidityTime,
            double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize)
        {
            try
            {
                double offSet = 0;
                var pelsBarWidth = PelsForSecondInterval((int)SegmentWidthSeconds);
                if (ValidityTimePoint == ValidityTimePointType.End) offSet = -pelsBarWidth;
                else if (ValidityTimePoint == ValidityTimePointType.Middle) offSet = -pelsBarWidth / 2.0;

                // This undoes the drawing offset and moves to the bar centre. With a 12-pel bar
                // and Start validity, a cursor at 100 gives 94. With End, it gives 100 + 12 − 6 =
                // 106.
                var correctedCurrentXPos = currentXPos - offSet - pelsBarWidth / 2.0; //trying to get the actual mouse position
                // The hit width is the marker width plus a whole bar, so any cursor position over
                // a bar can match its element.
                var renderElement = RenderData?.PointForXPos(correctedCurrentXPos, markerWidth + pelsBarWidth, false);
                string valueStr = Label + ": - ";

                if (renderElement != null && !renderElement.IsNullValue)
                {
                    var valueStamp = GetLegendTimestampString(renderElement.RenderTime, true);
                    var unitStr = DependentScale.GetAxisUnit().Symbol;
                    // With ShowAllSeries set, the Hi/Lo text is shown for any element, whether or
                    // not it holds several values.
                    valueStr = ShowAllSeries
                        ? $"{Label}: ({valueStamp}) = Hi: {renderElement.MaxVal.ToString(ValueRenderFormat)}{unitStr}, Lo: {renderElement.MinVal.ToString(ValueRenderFormat)}{unitStr}"
                        : $"{Label}: ({valueStamp}) = {renderElement.SingleVal.ToString(ValueRenderFormat)}{unitStr} ";
                }

                _labelText = GetNormalLegendFormattedText(valueStr, fontSize, itemTxtBrush);

                //Specimen rectangle
                var rectTop = renderRect.Top;
                var labelLeft = renderRect.Left + 2 + specimenWidth;
                _textPoint = new Point(labelLeft, rectTop);
                // The filled sample bar is as tall as the label and 3 pels narrower than the
                // specimen area. The base overload draws it with FillBrush.
                _rectBar = new Rect(
                    new Point(renderRect.Left, rectTop),
                    new Size(specimenWidth - 3, _labelText.Height)
                );

                //Re-sizing the render rectangle to be sufficiently big to show the label
                var reqWidth = specimenWidth + 2 + _labelText.Width;
                if (reqWidth > renderRect.Width)
                {
                    renderRect.Width = reqWidth;
                }
            }
            catch (Exception e)
            {
                // Log the error
                var logSvc = ServiceLocator.Current.GetInstance<ILoggingService>();
                logSvc?.LogException(e, $"Error retrieving scrub data for opacity plot: ");
            }
        }

        public override void DrawSpecimenComponent(DrawingContext dc)
        {
            DrawSpecimenComponent(dc, FillBrush);
        }

        public override void SetPlot(EcChartDefinition.Plot.Plot plot)
        {
            base.SetPlot(plot);
            // A definition that is not an OpacityPlot keeps the previous fill and range.
            if (!(plot is OpacityPlot item)) return;

            FillBrush = new SolidColorBrush(item.SolidFillColourInColor);
            MinimumValue = item.MinimumValue;
            MaximumValue = item.MaximumValue;
        }
    }
}
