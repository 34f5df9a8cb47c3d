/*
 * Draws a scatter plot onto a WPF DrawingContext from the base class's render data. RenderPlot
 * sets the element perimeter from the marker size, refreshes the render data and rebuilds the pen.
 * It then draws either one marker per x position for a single series, optionally with
 * accumulation-interval lines or brackets, or, when all of several series are shown, a
 * 10th-to-90th-percentile box with a mean line. The legend entry takes two calls: RenderSpecimen
 * measures the text and stores positions in fields, and DrawSpecimenComponent draws from them, so
 * it must come second. SetPlot copies styling from a ScatterPlot definition.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ChartViewer.Components.DependentAxis;
using EcChartDefinition.Plot;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Point = System.Windows.Point;

namespace ChartViewer.Components.Plot
{
	public class ScatterPlotCtrl : BaseNumericPlotCtrl {
		private Brush _LineBrush = Brushes.Black;
		public Brush LineBrush { get => _LineBrush;
			set => _LineBrush = value; }

		private double _LineThickness = 1;
		public double LineThickness { get => _LineThickness;
			set => _LineThickness = value; }

		public MarkerStyleType MarkerStyle { get; set; }
		public double MarkerSize { get; set; }
		public double AccumulationIntervalSeconds { get; set; }
		public bool ShowAccumulationInterval { get; set; }
		public AccumulationIntervalModeType AccumulationIntervalMode { get; set; }

		/// <summary>
		/// Rebuilt from LineBrush and LineThickness on each RenderPlot, so changes to those
		/// properties show on the next render.
		/// </summary>
		protected Pen LinePen { get; set; } = new Pen(Brushes.Black, 1.0); 
		/// <summary>
		/// Pen for accumulation-interval lines and brackets; plot styling does not change it.
		/// </summary>
		private readonly Pen _bracketPen = new Pen(Brushes.BlueViolet, 1.0);


		public ScatterPlotCtrl()
		{
			RenderRefParams = new RenderReferenceParams(this);
		}
		
		public override void RenderPlot(DrawingContext dc, Size canvasSize)
		{
			// A hidden plot draws nothing and pushes no clip.
			if (this.Visibility != Visibility.Visible)
			{
				return;
			}

			var canvasRect = new Rect(new Point(0.0, 0.0), canvasSize);
			// The clip is pushed outside the try and popped after the catch, so one Pop matches it
			// even when drawing throws.
			dc.PushClip(new RectangleGeometry(canvasRect));
			try
			{
				// The perimeter is the marker size plus one, at least 3: MarkerSize 6 gives 7, and
				// MarkerSize 0 or 1 gives 3. It is set before UpdateRenderData runs.
				RenderRefParams.CurrentElementPerimeter = Math.Max(MarkerSize + 1, 3);

				UpdateRenderData();

				LinePen = new Pen(LineBrush, LineThickness);

				// The box-and-mean form needs both ShowAllSeries and more than one data series;
				// otherwise single-series markers are drawn.
				if (ShowAllSeries && ValueDataSource.AllDataSeries.Count > 1)
				{
					RenderMultiSeriesPlot(dc, canvasSize);
				}
				else
				{
					RenderSingleSeriesPlot(dc, canvasSize);
				}
				
			}
			catch (Exception e)
			{
				// Exceptions are logged and not rethrown; the null-conditional call skips logging
				// when no service comes back.
				var fileLoggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
				fileLoggingService?.LogException(e, "Error rendering plot for scatter plot: " );
			}

			dc.Pop();
		}

		private void RenderSingleSeriesPlot(DrawingContext dc, Size canvasSize)
		{
			if (PlotCanvas != null)
			{
				RenderOptions.SetEdgeMode(PlotCanvas, EdgeMode.Unspecified);
			}

			// A zero marker size draws nothing, not even the accumulation lines.
			if (MarkerSize.Equals(0.0))
				return;

			// A missing default interval is passed to the accumulation updates as 0 seconds.
			var timeAccumulationIntervalSeconds = GetDefaultTimeInterval() ?? 0.0;

			if (ShowAccumulationInterval)
			{
				// Divisor and RoundUp modes reshape the render data before drawing; Summary and
				// any other mode leave it as it is.
				switch (AccumulationIntervalMode)
				{
					case AccumulationIntervalModeType.Divisor:
						UpdateRenderDataForDivisor(timeAccumulationIntervalSeconds, AccumulationIntervalSeconds);
						break;
					case AccumulationIntervalModeType.RoundUp:
						UpdateRenderDataForAccumulateUp(timeAccumulationIntervalSeconds, AccumulationIntervalSeconds);
						break;
				}
			}

			foreach (var ePoint in RenderData.AllXPosElements())
			{
				if (ePoint.ValidForDisplay)
				{
					// With IgnoreSmallValues set, points whose absolute value is below
					// SmallValueTolerance are skipped.
					if (IgnoreSmallValues && Math.Abs(ePoint.SingleVal) < SmallValueTolerance)
					{
						continue;
					}
					RenderElement(ePoint, dc, canvasSize);
				}
			}
		}

		private void RenderElement(IXPosElement xpe, DrawingContext dc, Size canvasSize)
		{
			// SingleYPos is measured up from the bottom while WPF y grows downward, so it is
			// subtracted from the height: height 200 and SingleYPos 50 give y 150.
			var markerCentre = new Point(xpe.RenderXPos, canvasSize.Height - xpe.SingleYPos);

			if (ShowAccumulationInterval)
			{
				// The interval is truncated to whole seconds before it is converted to pixels.
				var accumWidthPels = PelsForSecondInterval((int)AccumulationIntervalSeconds);
				var source =
					new Point(markerCentre.X, canvasSize.Height)
					;
				
				switch (AccumulationIntervalMode)
				{
					// Divisor and RoundUp draw only a vertical line from the marker down to the
					// canvas bottom.
					case AccumulationIntervalModeType.Divisor:
					case AccumulationIntervalModeType.RoundUp:
						var s =
							new Point(markerCentre.X, canvasSize.Height)
						
							;
						dc.DrawLine(_bracketPen, markerCentre, s);
						break;
					// Summary draws the same vertical line plus a bracket reaching left by the
					// interval width, at two-thirds of the point's height: SingleYPos 90 puts the
					// bracket top 60 pixels above the bottom.
					case AccumulationIntervalModeType.Summary:
						dc.DrawLine(_bracketPen, markerCentre, source);
						var rightBracketTop = canvasSize.Height - (xpe.SingleYPos / 1.5);

						var bracketTopRight =
							new Point(markerCentre.X, rightBracketTop);
						
						var bracketTopLeft =
							new Point(
								markerCentre.X - accumWidthPels, rightBracketTop);

						dc.DrawLine(_bracketPen, bracketTopRight, bracketTopLeft);

						var bracketBottomLeft =
							new Point(
								markerCentre.X - accumWidthPels, canvasSize.Height);

						dc.DrawLine(_bracketPen, bracketTopLeft, bracketBottomLeft);

						break;
				}
			}

			// The marker is drawn last so it sits over the lines.
			RenderMarker(markerCentre, dc);
		}
		
		/// <summary>
		/// Draws the marker centred on markerCentre inside a MarkerSize square, filled with
		/// LineBrush and outlined with LinePen; a style not matched here draws nothing.
		/// </summary>
		private void RenderMarker(Point markerCentre, DrawingContext dc)
		{
			//render filled circle
			if (MarkerStyle == MarkerStyleType.Circle)
			{
				// The radius is half the size, so the circle spans MarkerSize across.
				dc.DrawEllipse(LineBrush, LinePen, markerCentre,  MarkerSize / 2 , MarkerSize / 2);
			}
			else if (MarkerStyle == MarkerStyleType.DownPointingTriangle)
			{
				//Create a figure
				var start = new Point(markerCentre.X - MarkerSize / 2.0, markerCentre.Y - MarkerSize / 2.0);
				var segments = new LineSegment[]
				{
					new LineSegment(new Point(markerCentre.X + MarkerSize / 2.0, markerCentre.Y - MarkerSize / 2.0), true),
					new LineSegment(new Point(markerCentre.X, markerCentre.Y + MarkerSize / 2.0), true)
				};
				// The closed figure joins top-left, top-right and bottom-centre; with y growing
				// downward, the apex points down.
				var aFigure = new PathFigure(start, segments, true);

				//Create the geometry
				var gmtry = new PathGeometry(new[] {aFigure});

				//Draw the path
				dc.DrawGeometry(LineBrush, LinePen, gmtry);
			}
			else if (MarkerStyle == MarkerStyleType.Square)
			{
				dc.DrawRectangle(LineBrush, LinePen, new Rect(new Point(markerCentre.X - MarkerSize / 2.0, markerCentre.Y - MarkerSize / 2.0), new Size(MarkerSize, MarkerSize)));
			}
			else if (MarkerStyle == MarkerStyleType.UpPointingTriangle)
			{
				//Create a figure
				var start = new Point(markerCentre.X, markerCentre.Y - MarkerSize / 2.0);
				var segments = new LineSegment[]
				{
					new LineSegment(new Point(markerCentre.X + MarkerSize / 2.0, markerCentre.Y + MarkerSize / 2.0), true),
					new LineSegment(new Point(markerCentre.X - MarkerSize / 2.0, markerCentre.Y + MarkerSize / 2.0), true)
				};
				// The apex is at top-centre and the base runs along the bottom edge of the square.
				var aFigure = new PathFigure(start, segments, true);

				//Create the geometry
				var gmtry = new PathGeometry(new[] {aFigure});

				//Draw the path
				dc.DrawGeometry(LineBrush, LinePen, gmtry);
			}

		}

		/// <summary>
		/// Each x position becomes a box from the 10th to the 90th percentile with a 2-pixel black
		/// mean line across it. The width is 8 pixels unless the accumulation interval sets it, so
		/// a RenderXPos of 100 spans 96 to 104.
		/// </summary>
		private void RenderMultiSeriesPlot(DrawingContext dc, Size canvasSize)
		{
			var whiskerWidth = 8.0;

			if (ShowAccumulationInterval)
			{
				whiskerWidth = PelsForSecondInterval((int)AccumulationIntervalSeconds);
			}
			var meanPen = new Pen(Brushes.Black, 2.0);

			foreach (var ePoint in RenderData.AllXPosElements())
			{
				if (ePoint.ValidForDisplay)
				{
					if (IgnoreSmallValues && Math.Abs(ePoint.SingleVal) < SmallValueTolerance)
					{
						continue;
					}
					var whiskerStart = ePoint.RenderXPos - whiskerWidth / 2;
					var whiskerEnd = whiskerStart + whiskerWidth;

					var meanY = canvasSize.Height - ePoint.MeanYPos;
					var percentile90Y = canvasSize.Height - ePoint.GetPercentileYPos(90);
					var percentile10Y = canvasSize.Height - ePoint.GetPercentileYPos(10);
					
					// A Rect built from two corners contains both, so the box is valid whichever
					// percentile lies higher on screen.
					var rect = new Rect(new Point(whiskerStart, percentile90Y), new Point(whiskerEnd, percentile10Y));

					dc.DrawRectangle(LineBrush, LinePen, rect);

					var leftMeanPoint = new Point(whiskerStart, meanY);
					var rightMeanPoint = new Point(whiskerEnd, meanY);

					dc.DrawLine(meanPen, leftMeanPoint, rightMeanPoint);
				}
			}
		}

		#region Common Methods

		/// <summary>
		/// Set by RenderSpecimen and read by DrawSpecimenComponent; these carry the marker centre,
		/// label text and text origin between the two calls.
		/// </summary>
		private Point _marketCenter;
		private FormattedText _labelText;
		private Point _textPoint;

		/// <summary>
		/// Renders the specimen from the renderRect supplied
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
			try
			{
				// Finds the point at the scrub position using MarkerSize as the tolerance; if
				// there is none, or its value is null, the label stays as the name followed by ":
				// - ".
				var mapElement = RenderData?.PointForXPos(currentXPos, MarkerSize, false);

				var itemLabel = Label + ": - ";

				if (mapElement != null && !mapElement.IsNullValue)
				{
					var timeString = GetLegendTimestampString(mapElement.RenderTime, true);

					var units = DependentScale.GetAxisUnit().Symbol;

					// A single series shows its value with units; with all series shown, the label
					// lists the mean and the 90th and 10th percentiles.
					itemLabel = (!ShowAllSeries) ? $"{Label}: ({timeString}) = {mapElement.SingleVal.ToString(ValueRenderFormat)}{units} " : $"{Label}: ({timeString}) = Mn: {mapElement.MeanVal.ToString(ValueRenderFormat)}, 90pct: {mapElement.GetPercentileVal(90).ToString(ValueRenderFormat)}, 10pct: {mapElement.GetPercentileVal(10).ToString(ValueRenderFormat)} ({units})  ";
				}

				_labelText = GetNormalLegendFormattedText(itemLabel, fontSize, itemTxtBrush);

				var renderTop = renderRect.Top;
				// The text starts 2 pixels right of the specimen area, and the marker is centred
				// in that area at half the text height.
				var renderLeft = renderRect.Left + 2.0 + specimenWidth;

				_textPoint = new Point(renderLeft, renderTop);

				_marketCenter = new Point(renderRect.Left + specimenWidth / 2, renderRect.Top + _labelText.Height / 2.0);

				
				var normalRectWidth = specimenWidth + 2.0 + _labelText.Width;

				// renderRect is passed by ref and is only widened to fit the specimen, gap and
				// text, never narrowed.
				if (normalRectWidth > renderRect.Width)
				{
					renderRect.Width = normalRectWidth;
				}
			}
			catch (Exception e)
			{
				var fileLoggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
				fileLoggingService?.LogException(e, "Error retrieving scrub data for scatter plot: " );
			}
		}
		
		/// <summary>
		/// Uses the layout stored by the last RenderSpecimen call.
		/// </summary>
		public override void DrawSpecimenComponent(DrawingContext dc)
		{
			RenderMarker(_marketCenter, dc);

			dc.DrawText(_labelText, _textPoint);
		}
		#endregion
		
		public override void SetPlot(EcChartDefinition.Plot.Plot plot)
		{
			base.SetPlot(plot);
			// Base settings are applied first; a definition that is not a ScatterPlot leaves this
			// control's styling unchanged.
			var myPlot = plot as ScatterPlot;
			if (myPlot == null)
			{
				return;
			}
			LineBrush = new SolidColorBrush(myPlot.LineColourInColor);
			LineThickness = myPlot.LineThickness;
			MarkerSize = myPlot.MarkerSize;
			MarkerStyle = myPlot.MarkerStyle;
			AccumulationIntervalSeconds = myPlot.AccumulationIntervalSeconds;
			ShowAccumulationInterval = myPlot.ShowAccumulationInterval;
			AccumulationIntervalMode = myPlot.AccumulationIntervalType;
			Label = myPlot.Label;

		}
	}
}
