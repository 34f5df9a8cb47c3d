/*
 * Draws a reference line with its label near the right edge of the plot, and provides the legend
 * specimen. When IsConstant is set, the line sits at ConstantValue: the data-range overrides
 * return that value as both minimum and maximum, and RenderPlot skips refreshing render data. The
 * constant line spans the full width, with optional translucent shading above or below it.
 * Otherwise the first series is drawn as a polyline and extended flat to the right edge.
 * RenderSpecimen stores the legend line and text in fields for DrawSpecimenComponent, reading the
 * series value in force at the cursor.
 */
using System.Windows;
using System.Windows.Media;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.Globalization;
using System.Linq;

namespace ChartViewer.Components.Plot
{
    public class PlimsolLineCtrl : BaseNumericPlotCtrl
    {
        /// <summary>
        /// These legend positions and text are set by RenderSpecimen and drawn by
        /// DrawSpecimenComponent.
        /// </summary>
        private Point _lineStart;
        private Point _lineEnd;
        private FormattedText _labelText;
        private Point _textPoint;

        public Brush LineBrush { get; set; } = Brushes.Black;
        public double LineThickness { get; set; } = 1.0;
        public string FontName { get; set; } = "Segoe UI";
        public long FontSize { get; set; } = 11;
        public FontWeightType FontWeight { get; set; }
        public Pen LinePen { get; set; } = new Pen(Brushes.Black, 1.0);
        public LineStyleType LineStyle { get; set; }
        public bool IsConstant { get; set; }
        public double ConstantValue { get; set; }
        public long LabelMarginPels { get; set; }
        public PlimsolLineShadingType PlimsolLineShading { get; set; }

        public PlimsolLineCtrl()
        {
            RenderRefParams = new RenderReferenceParams(this);
        }

        protected override double? GetDataMin()
        {
            // In constant mode the minimum ignores the data; otherwise it is the smallest MinVal
            // over all elements, and null when there is no render data or there are no elements.
            if (IsConstant) return ConstantValue;
            if (RenderData == null) return null;
            if (RenderData.AllXPosElements().Count <= 0) return null;
            return RenderData.AllXPosElements().Min(p => p.MinVal);
        }

        protected override double? GetDataMax()
        {
            // The maximum mirrors GetDataMin, using each element's MaxVal.
            if (IsConstant) return ConstantValue;
            if (RenderData == null) return null;
            if (RenderData.AllXPosElements().Count <= 0) return null;
            return RenderData.AllXPosElements().Max(p => p.MaxVal);
        }

        public override void RenderPlot(DrawingContext dc, Size canvasSize)
        {
            if (Visibility != Visibility.Visible) return;
            var bounds = new Rect(new Point(0, 0), canvasSize);
            dc.PushClip(new RectangleGeometry(bounds));

            // The axis unit converter follows the data source's stored unit, and is given null
            // when there is no data source.
            SetUnitConverterForAxis(ValueDataSource?.DatabaseUnitOfMeasure);

            // A fixed perimeter of 3 is used because this plot has no markers.
            RenderRefParams.CurrentElementPerimeter = 3.0;

            // A constant line draws only from ConstantValue, so it has no render data to refresh.
            if (!IsConstant)UpdateRenderData();
            LinePen = new Pen(LineBrush, LineThickness);
            // A LineStyle not matched here keeps the new pen's default solid dash style.
            if (LineStyle == LineStyleType.Solid)
            {
                LinePen.DashStyle = DashStyles.Solid;
            }
            else if (LineStyle == LineStyleType.Dot)
            {
                LinePen.DashStyle = DashStyles.Dot;
            }
            else if (LineStyle == LineStyleType.Dash)
            {
                LinePen.DashStyle = DashStyles.Dash;
            }
            else if (LineStyle == LineStyleType.DotDash)
            {
                LinePen.DashStyle = DashStyles.DashDot;
            }

            try
            {
                if (IsConstant)
                {
                    RenderConstant(dc, canvasSize);
                }
                else // the value is time-series
                {
                    // The clip is already pushed, so this early return pops it first to keep the
                    // push/pop pairs balanced.
                    if (RenderData.AllSeries().Count <= 0) { dc.Pop(); return; }
                    var renderElements = RenderData.AllSeries()[0];
                    RenderSeries(dc, canvasSize, renderElements);
                }
            }
            catch (Exception)
            {
                // Rendering errors are ignored
            }

            dc.Pop();
        }

        private void RenderSeries(DrawingContext dc, Size canvasSize, PlotRenderElementSeries series)
        {
            // An empty series draws neither the line nor the label.
            if (series.Elements.Count <= 0) return;

            var lastPoint = new Point(series.Elements[0].RenderXPos, canvasSize.Height - series.Elements[0].RenderYPos);
            // A first point further right than X 10 is pulled back to 10, so the line starts near
            // the left edge. A first RenderXPos of 80 becomes 10 while its Y stays the same.
            if (lastPoint.X > 10) lastPoint.X = 10;
            for (var index = 1; index < series.Elements.Count; ++index)
            {
                // Calculate the point for the value 
                var point = new Point(series.Elements[index].RenderXPos,
                    canvasSize.Height - series.Elements[index].RenderYPos);
                dc.DrawLine(LinePen, lastPoint, point);
                lastPoint = point;
            }

            // The last value continues as a horizontal line to the right edge, and the label is
            // anchored to that end.
            var extendLine = new Point(canvasSize.Width, lastPoint.Y);
            dc.DrawLine(LinePen, lastPoint, extendLine);

            var typeface = new Typeface(
                new FontFamily(FontName),
                FontStyles.Normal,
                FontWeight == FontWeightType.Bold ? FontWeights.Bold : FontWeights.Normal,
                FontStretches.Normal);

            // The text uses a fixed en-US culture. Pixels per DIP come from the canvas DPI, or 1.0
            // when no canvas is attached.
            var text = new FormattedText(Label,
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                typeface, FontSize,
                LineBrush,
                PlotCanvas != null ? VisualTreeHelper.GetDpi(PlotCanvas).PixelsPerDip : 1.0
            );


            // The label sits 4 pels above the line, with its right edge 20 plus LabelMarginPels in
            // from the end point. A canvas 500 wide, a label 60 wide and a margin of 10 give a
            // left edge of 410.
            var labelTop = extendLine.Y - (text.Height + 4);
            var labelLeft = extendLine.X - (text.Width + 20 + LabelMarginPels);
            var point1 = new Point(labelLeft, labelTop);

            dc.DrawText(text, point1);
        }

        private void RenderConstant(DrawingContext dc, Size canvasSize)
        {
            //Render a straight line
            var posY = YPosForValue(ConstantValue, canvasSize.Height);

            // posY is used as a screen Y directly, while series points are flipped against the
            // canvas height.
            var startPoint = new Point(0, posY);
            var endPoint = new Point(canvasSize.Width, posY);

            dc.DrawLine(LinePen, startPoint, endPoint);


            bool renderShading = false;
            Rect shadingRect = new Rect();

            // Above shades from the top of the canvas to the line and Below shades from the line
            // to the bottom. Any other setting leaves renderShading false and draws no shading.
            if (PlimsolLineShading == PlimsolLineShadingType.Above)
            {
                var topLeft = new Point(0, 0);
                var bottomRight = new Point(canvasSize.Width, posY);
                shadingRect = new Rect(topLeft, bottomRight);
                renderShading = true;
            }

            if (PlimsolLineShading == PlimsolLineShadingType.Below)
            {
                var topLeft = new Point(0, posY);
                var bottomRight = new Point(canvasSize.Width, canvasSize.Height);
                shadingRect = new Rect(topLeft, bottomRight);
                renderShading = true;
            }

            if (renderShading)
            {
                // The shading uses the line brush at 10% opacity with no outline, so the line
                // stays the dominant mark.
                dc.PushOpacity(0.1);
                dc.DrawRectangle(LineBrush, null, shadingRect);
                dc.Pop();
            }

            var typeface = new Typeface(
                new FontFamily(FontName),
                FontStyles.Normal,
                FontWeight == FontWeightType.Bold ? FontWeights.Bold : FontWeights.Normal,
                FontStretches.Normal);

            var text = new FormattedText(Label,
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                typeface, FontSize,
                LineBrush,
                PlotCanvas != null ? VisualTreeHelper.GetDpi(PlotCanvas).PixelsPerDip : 1.0
            );


            // This uses the same label placement as the series case, anchored to the right end of
            // the constant line.
            var labelTop = endPoint.Y - (text.Height + 4);
            var labelLeft = endPoint.X - (text.Width + 20 + LabelMarginPels);
            var point = new Point(labelLeft, labelTop);

            dc.DrawText(text, point);
        }

        public override void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth, DateTime currentValidityTime,
            double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize)
        {
            try
            {
                var valueStamp = GetLegendTimestampString(currentValidityTime, true);
                var unitStr = DependentScale.GetAxisUnit().Symbol;
                // The timestamp comes from currentValidityTime, not from an element's time. The
                // series value is the one in force at the cursor.
                var valueStr = !IsConstant
                    ? $"{Label}: ({valueStamp}) = {GetConstValueForXPos(currentXPos).ToString(ValueRenderFormat)}{unitStr}"
                    : $"{Label}: ({valueStamp}) = {ConstantValue.ToString(ValueRenderFormat)}{unitStr}";

                _labelText = GetNormalLegendFormattedText(valueStr, fontSize, itemTxtBrush);

                //Specimen rectangle
                var rectTop = renderRect.Top;
                var labelLeft = renderRect.Left + 2 + specimenWidth;
                _textPoint = new Point(labelLeft, rectTop);
                // The sample line sits at the label's vertical middle and stops 3 pels short of
                // the specimen area's right edge.
                var lineY = rectTop + (_labelText.Height / 2.0);
                _lineStart = new Point(renderRect.Left, lineY);
                _lineEnd = new Point(renderRect.Left + specimenWidth - 3, lineY);

                //Re-sizing the render rectangle to be sufficiently big to show the label
                var reqWidth = specimenWidth + 2 + _labelText.Width;
                // The rectangle is only ever widened to fit the label.
                if (reqWidth > renderRect.Width)
                {
                    renderRect.Width = reqWidth;
                }
            }
            catch (Exception e)
            {
                // Log the error
                var logSvc = ServiceLocator.Current.GetInstance<ILoggingService>();
                // After a failure the fields keep the values from the previous successful call.
                logSvc?.LogException(e, $"Error retrieving scrub data for plimsolLine plot: ");
            }
        }

        public override void DrawSpecimenComponent(DrawingContext dc)
        {
            // This draws the text and positions stored by the most recent RenderSpecimen call.
            dc.DrawLine(LinePen, _lineStart, _lineEnd);
            dc.DrawText(_labelText, _textPoint);
        }

        /// <summary>
        /// Scanning back from the last element, this finds the first element whose RenderXPos is at
        /// or left of the cursor. With positions 10, 50 and 90, a cursor at 70 stops at index 1. A
        /// cursor left of every element falls back to index 0, and no elements give 0.
        /// </summary>
        private double GetConstValueForXPos(double currentXPos)
        {
            var elements = RenderData.AllXPosElements();
            if (!elements.Any()) return 0;
            var i = elements.Count - 1;
            for (; i >= 0; i--)
            {
                if (!(currentXPos < elements[i].RenderXPos)) break;
            }

            if (i < 0) i = 0;

            return elements[i].SingleVal;
        }

        public override void SetPlot(EcChartDefinition.Plot.Plot plot)
        {
            base.SetPlot(plot);
            // A definition that is not a PlimsolLine keeps the previous line settings.
            if (!(plot is PlimsolLine item)) return;

            LineBrush = new SolidColorBrush(item.LineColourInColor);
            LineThickness = item.LineThickness;
            LineStyle = item.LineType;
            IsConstant = item.IsConstant;
            ConstantValue = item.ConstantValue;
            LabelMarginPels = item.LabelMarginPels;
            PlimsolLineShading = item.PlimsolLineShading;
        }
    }
}
