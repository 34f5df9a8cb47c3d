/*
 * Draws a numeric series as a polyline with optional markers at each point, and provides its
 * legend specimen. SetPlot copies colour, thickness, dash style and marker settings from a
 * LinePlot definition. RenderPlot rebuilds the pen from those values, refreshes the render data
 * through the base class, and then draws either the first series or every series, clipped to the
 * canvas. RenderSpecimen measures the legend label and stores the text and line positions in
 * fields. DrawSpecimenComponent later draws them with the pen, so RenderSpecimen has to run before
 * it for a legend row.
 */
using System.Windows;
using System.Windows.Media;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.Diagnostics;


namespace ChartViewer.Components.Plot
{
    public class LinePlotCtrl : BaseNumericPlotCtrl
    {
        private static Geometry _triangleGeometry;
        private static Geometry _diamondGeometry;
        private Point _lineStart;
        private Point _lineEnd;
        private FormattedText _labelText;
        private Point _textPoint;

        public Brush LineBrush { get; set; } = Brushes.Black;
        public Brush MarkerFillBrush { get; set; } = Brushes.Black;
        public double LineThickness { get; set; } = 1.0;
        private Pen LinePen { get; set; } = new Pen(Brushes.Black, 1.0);
        public LineStyleType LineStyle { get; set; }
        public MarkerStyleType MarkerStyle { get; set; }
        public double MarkerSize { get; set; }
        public bool AccumulateValues { get; set; }

        static LinePlotCtrl()
        {
            // These geometries fit a unit square: the triangle runs (0,0), (1,0), (0.5,1) and the
            // diamond runs (0.5,0), (1,0.5), (0.5,1), (0,0.5).
            _triangleGeometry = Geometry.Parse("M0,0 L1,0 0.5,1 0,0z");
            _diamondGeometry = Geometry.Parse("M0.5,0 L1,0.5 0.5,1 0,0.5z");
        }

        public LinePlotCtrl()
        {
            // RenderPlot writes the element perimeter and the accumulation flag into these
            // parameters before each UpdateRenderData call.
            RenderRefParams = new RenderReferenceParams(this);
        }

        public override void SetPlot(EcChartDefinition.Plot.Plot plot)
        {
            base.SetPlot(plot);
            // A definition that is not a LinePlot gets only the base-class settings, and the
            // line-specific properties keep their previous values.
            if (!(plot is LinePlot item)) return;

            LineBrush = new SolidColorBrush(item.LineColourInColor);
            LineThickness = item.LineThickness;
            LineStyle = item.LineType;
            MarkerFillBrush = new SolidColorBrush(item.MarkerFillColourInColor);
            MarkerSize = item.MarkerSize;
            MarkerStyle = item.MarkerStyle;
        }

        public override void RenderPlot(DrawingContext dc, Size canvasSize)
        {
            // Each guard returns before PushClip, so these early exits need no matching Pop.
            if (Visibility != Visibility.Visible) return;
            if (CommonScale == null || DependentScale == null) return;
            if (ValueDataSource == null) return;

            var bounds = new Rect(new Point(0, 0), canvasSize);
            // The clip stops lines and markers from drawing past the canvas edges. The Pop at the
            // end still runs when rendering throws, because the catch below swallows the
            // exception.
            dc.PushClip(new RectangleGeometry(bounds));

            // The pen is rebuilt on every render, so changes to LineBrush or LineThickness take
            // effect without another SetPlot. Marker outlines and the legend sample line share
            // this pen.
            LinePen = new Pen(LineBrush, LineThickness);
            // A LineStyle with no case here keeps the new pen's default dash style, which is
            // solid.
            switch (LineStyle)
            {
                case LineStyleType.Solid:
                    LinePen.DashStyle = DashStyles.Solid;
                    break;
                case LineStyleType.Dot:
                    LinePen.DashStyle = DashStyles.Dot;
                    break;
                case LineStyleType.Dash:
                    LinePen.DashStyle = DashStyles.Dash;
                    break;
                case LineStyleType.DotDash:
                    LinePen.DashStyle = DashStyles.DashDot;
                    break;
            }

            // The perimeter is one pel more than the marker size, with a floor of 3: MarkerSize 0
            // gives 3 and MarkerSize 8 gives 9.
            RenderRefParams.CurrentElementPerimeter = Math.Max((MarkerSize + 1), 3);
            RenderRefParams.UseAccumulation = AccumulateValues;
            try
            {
                var sw = new Stopwatch();
                sw.Start();
                UpdateRenderData();
                sw.Stop();

                if (ShowAllSeries)
                {
                    RenderAllPlots(dc, canvasSize);
                }
                else
                {
                    RenderDefaultPlot(dc, canvasSize);
                }
            }
            catch (Exception e)
            {
                // Log the error
                var logSvc = ServiceLocator.Current.GetInstance<ILoggingService>();
                logSvc?.LogException(e, $"Error rendering plot for line plot: ");
            }

            dc.Pop();
        }

        private void RenderDefaultPlot(DrawingContext dc, Size canvasSize)
        {
            // Only the first series is drawn, and an empty series list draws nothing.
            if (RenderData.AllSeries().Count <= 0) return;
            var renderElements = RenderData.AllSeries()[0];
            RenderSeries(renderElements, dc, canvasSize);

        }

        private void RenderAllPlots(DrawingContext dc, Size canvasSize)
        {
            if (RenderData.AllSeries().Count == 0) return;
            foreach (var series in RenderData.AllSeries())
            {
                RenderSeries(series, dc, canvasSize);
            }
        }

        private void RenderSeries(PlotRenderElementSeries series, DrawingContext dc, Size canvasSize)
        {
            if (PlotCanvas != null)
            {
                // Unspecified edge mode leaves anti-aliasing on, so sloped segments are smoothed.
                RenderOptions.SetEdgeMode(PlotCanvas, EdgeMode.Unspecified);
            }

            PlotRenderElement lastElement = null;
            var lastPoint = new Point();

            // Elements that are not ValidForDisplay are skipped without resetting lastPoint, so
            // the line joins the previous valid point straight to the next valid one instead of
            // breaking.
            foreach (var renderElement in series.Elements)
            {
                // RenderYPos counts up from the bottom, so it is subtracted from the canvas
                // height: height 200 and RenderYPos 50 give a screen Y of 150.
                if (!renderElement.ValidForDisplay) continue;

                // Calculate the point for the value 
                var point =
                    new Point(renderElement.RenderXPos, canvasSize.Height - renderElement.RenderYPos);

                // The first displayable element has no earlier point to join, so it gets only a
                // marker.
                if (lastElement == null)
                {
                    RenderMarker(point, dc);
                    lastElement = renderElement;
                    lastPoint = point;
                    continue;
                }

                // The segment is drawn before the marker, so the marker covers the joint.
                dc.DrawLine(LinePen, lastPoint, point);
                RenderMarker(point, dc);

                lastElement = renderElement;
                lastPoint = point;
            }
        }


        private void RenderMarker(Point point, DrawingContext dc)
        {
            // A MarkerSize of zero turns markers off, but the lines are still drawn.
            if (MarkerSize == 0.0) return;

            // Every marker is centred on the point with a half-size offset. MarkerSize 10 at
            // (50,50) gives a circle of radius 5, or a square from (45,45) to (55,55). A
            // MarkerStyle not tested here draws no marker.
            if (MarkerStyle == MarkerStyleType.Circle)
            {
                dc.DrawEllipse(MarkerFillBrush, LinePen, point, MarkerSize / 2.0, MarkerSize / 2.0);
            }
            else if (MarkerStyle == MarkerStyleType.Triangle)
            {
                // The apex is at the smaller screen Y and the base below it, so this triangle
                // points up on screen.
                var startPoint = new Point(point.X, point.Y - MarkerSize / 2.0);
                var segments = new[]
                {
                    new LineSegment(new Point(point.X + MarkerSize / 2.0, point.Y + MarkerSize / 2.0), true),
                    new LineSegment(new Point(point.X - MarkerSize / 2.0, point.Y + MarkerSize / 2.0), true)
                };
                var figure = new PathFigure(startPoint, segments, true);
                var geom = new PathGeometry(new[] { figure });
                dc.DrawGeometry(MarkerFillBrush, LinePen, geom);
            }
            else if (MarkerStyle == MarkerStyleType.Square)
            {
                dc.DrawRectangle(MarkerFillBrush, LinePen,
                    new Rect(new Point(point.X - MarkerSize / 2.0, point.Y - MarkerSize / 2.0), new Size(MarkerSize, MarkerSize)));
            }
            else if (MarkerStyle == MarkerStyleType.InvertedTriangle)
            {
                // The base runs along the top edge and the apex sits below it, so this triangle
                // points down on screen.
                var startPoint = new Point(point.X - MarkerSize / 2.0, point.Y - MarkerSize / 2.0);
                var segments = new[]
                {
                    new LineSegment(new Point(point.X + MarkerSize / 2.0, point.Y - MarkerSize / 2.0), true),
                    new LineSegment(new Point(point.X, point.Y + MarkerSize / 2.0), true)
                };
                var figure = new PathFigure(startPoint, segments, true);
                var geom = new PathGeometry(new[] { figure });
                dc.DrawGeometry(MarkerFillBrush, LinePen, geom);
            }
        }


        public override void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth, DateTime currentValidityTime,
            double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize)
        {
            try
            {
                // Get the value for the default data series
                var renderElement = RenderData?.PointForXPos(currentXPos, markerWidth < 3.0 ? 3.0 : markerWidth, false);
                // The width passed to PointForXPos is markerWidth with a floor of 3. When no
                // element is found, or its value is null, the label stays as the label name
                // followed by a dash.
                string valueStr = Label + ": - ";
                if (renderElement != null && !renderElement.IsNullValue)
                {
                    var valueStamp = GetLegendTimestampString(renderElement.RenderTime, true);
                    var unitStr = DependentScale.GetAxisUnit().Symbol;

                    // A min–max range is shown only when all series are displayed and the element
                    // holds several values. Otherwise the single value is shown.
                    if (ShowAllSeries && renderElement.IsMultiVal)
                    {
                        valueStr = $"{Label}: ({valueStamp}) = {renderElement.MinVal.ToString(ValueRenderFormat)}{unitStr} - {renderElement.MaxVal.ToString(ValueRenderFormat)}{unitStr} ";
                    }
                    else
                    {
                        valueStr = $"{Label}: ({valueStamp}) = {renderElement.SingleVal.ToString(ValueRenderFormat)}{unitStr} ";
                    }
                }

                _labelText = GetNormalLegendFormattedText(valueStr, fontSize, itemTxtBrush);

                //Specimen rectangle
                var rectTop = renderRect.Top;
                // The label starts 2 pels right of the specimen area. The sample line stops 3 pels
                // short of that area's right edge and sits at the label's vertical middle.
                var labelLeft = renderRect.Left + 2 + specimenWidth;
                _textPoint = new Point(labelLeft, rectTop);
                var lineY = rectTop + (_labelText.Height / 2.0);
                _lineStart = new Point(renderRect.Left, lineY);
                _lineEnd = new Point(renderRect.Left + specimenWidth - 3, lineY);

                //Re-sizing the render rectangle to be sufficiently big to show the label
                var reqWidth = specimenWidth + 2 + _labelText.Width;
                // The rectangle is only ever widened: specimenWidth 20 and a label 100 wide need
                // 122.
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
                logSvc?.LogException(e, $"Error retrieving scrub data for line plot: ");
            }
        }

        public override void DrawSpecimenComponent(DrawingContext dc)
        {
            // This draws the text and positions stored by the most recent RenderSpecimen call.
            dc.DrawLine(LinePen, _lineStart, _lineEnd);
            dc.DrawText(_labelText, _textPoint);
        }
    }
}
