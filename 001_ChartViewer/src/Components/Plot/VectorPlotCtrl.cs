/*
 * Draws a magnitude series paired with a direction series as glyphs across a WPF chart strip. The
 * glyph style is a labelled pointer, a wind barb or a scaled arrow, or a summary circle per
 * position when all series are shown. RenderPlot drives each frame: it sizes the element
 * perimeter, calls UpdateRenderData to prepare and resample both data sources, then hands off to a
 * style-specific renderer. Every renderer walks the magnitude elements and fetches the direction
 * element at the same x position from DirRenderData, so the two collections must always be
 * prepared together. SetPlot copies styling from a VectorPlot definition. RenderSpecimen builds
 * legend text that DrawSpecimenComponent later draws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EcChartDefinition;
using EcChartDefinition.Plot.Vector;
using EcChartDefinition.Resources;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;

namespace ChartViewer.Components.Plot
{
	/// <summary>
	/// Runs two parallel render pipelines: the base class's RenderRefParams/RenderData for
	/// magnitudes, and DirRenderRefParams/DirRenderData for directions. Every prepare, resample and
	/// x-value step is applied to both, values first.
	/// </summary>
	public class VectorPlotCtrl : BaseVectorPlotCtrl
	{
		/// <summary>
		/// Used only by RenderMultiItemGlyph, for the summary circle outline and the divider line
		/// between the max and min labels.
		/// </summary>
		private readonly Pen _greyPen = new Pen(Brushes.LightGray, 1);
		private readonly Pen _blackPen = new Pen(Brushes.Black, 1);
		/// <summary>
		/// Filled once by the static constructor and searched in insertion order by GetCompassDir.
		/// </summary>
		private static readonly List<CompassDir> CompassDirections;
		/// <summary>
		/// Rebuilt from LineBrush and LineThickness on every RenderPlot call.
		/// </summary>
		protected Pen LinePen;
	    /// <summary>
	    /// Set by RenderSpecimen and drawn by DrawSpecimenComponent, so the draw call shows
	    /// whatever the most recent RenderSpecimen stored.
	    /// </summary>
	    private Point _textPoint;
		private FormattedText _labelText;

		/// <summary>
		/// Direction counterpart of the base RenderRefParams; it receives the same prepare time,
		/// perimeter and last-prepare updates as the value parameters.
		/// </summary>
		protected RenderReferenceParams DirRenderRefParams;
		protected IRenderElementCollection DirRenderData;

		private RenderItemCollection _magnitudePoints = new RenderItemCollection();
		private RenderItemCollection _directionPoints = new RenderItemCollection();

		/// <summary>
		/// Scaled-arrow magnitude range. These stay NaN until RenderScaledArrowPlot sets them, and
		/// ItemScaleFactor reads them, so arrow scaling only holds after that method has run for
		/// the current data.
		/// </summary>
		protected double _arrowSeriesMaxVal = double.NaN;
		protected double _arrowSeriesMinVal = double.NaN;
		protected double _arrowScaleRange = double.NaN;

		public VectorPlotCtrl()
			: base()
		{
			// Both parameter sets are created up front so the value and direction pipelines exist
			// before any data source is attached.
			RenderRefParams = new RenderReferenceParams(this);
			DirRenderRefParams = new RenderReferenceParams(this);
		}

		/// <summary>
		/// Aliases that name the base-class pipeline as the magnitude side, so code reads
		/// symmetrically with the Dir fields.
		/// </summary>
		protected RenderReferenceParams ValRenderRefParams => RenderRefParams;

		protected IRenderElementCollection ValRenderData => RenderData;

		/// <summary>
		/// Sixteen sectors of 22.5 degrees each. N is the only sector whose minimum (348.75)
		/// exceeds its maximum (11.25) because it wraps through zero.
		/// </summary>
		static VectorPlotCtrl()
		{
			CompassDirections = new List<CompassDir>();

			CompassDirections.Add(new CompassDir("N", 348.75, 11.25));
			CompassDirections.Add(new CompassDir("NNE", 11.25, 33.75));
			CompassDirections.Add(new CompassDir("NE", 33.75, 56.25));
			CompassDirections.Add(new CompassDir("ENE", 56.25, 78.75));
			CompassDirections.Add(new CompassDir("E", 78.75, 101.25));
			CompassDirections.Add(new CompassDir("ESE", 101.25, 123.75));
			CompassDirections.Add(new CompassDir("SE", 123.75, 146.25));
			CompassDirections.Add(new CompassDir("SSE", 146.25, 168.75));
			CompassDirections.Add(new CompassDir("S", 168.75, 191.25));
			CompassDirections.Add(new CompassDir("SSW", 191.25, 213.75));
			CompassDirections.Add(new CompassDir("SW", 213.75, 236.25));
			CompassDirections.Add(new CompassDir("WSW", 236.25, 258.75));
			CompassDirections.Add(new CompassDir("W", 258.75, 281.25));
			CompassDirections.Add(new CompassDir("WNW", 281.25, 303.75));
			CompassDirections.Add(new CompassDir("NW", 303.75, 326.25));
			CompassDirections.Add(new CompassDir("NNW", 326.25, 348.75));
		}

		/// <summary>
		/// Returns the first sector in list order whose inclusive bounds contain the value, so a
		/// boundary such as 33.75 gives NNE rather than NE. No value can pass N's own test because
		/// its minimum exceeds its maximum; the fallback below handles north instead. Values
		/// outside 0 to 360 return an empty string.
		/// </summary>
		private static string GetCompassDir(double value)
		{
			foreach (CompassDir d in CompassDirections)
			{
				if (value >= d.MinVal && value <= d.MaxVal)
				{
					return d.Label;
				}
			}

			// Worked example: 355 and 5 both reach this branch and return N. 11.25 never does,
			// because NNE already matched it inclusively.
			if ((value >= 348.75 && value <= 360) || (value >= 0 && value <= 11.25))
			{
				return "N";
			}

			return "";
		}

		public VectorPlotType PlotStyle { get; set; }
		public VectorPlotRotateType RotateType { get; set; }
		public VectorPlotDirectionType DirectionType { get; set; }
		public IDataSource DirectionDataSource { get; set; }
		public Brush LineBrush { get; set; } = Brushes.Black;
		public Brush ArrowFillBrush { get; set; } = Brushes.Black;
		public Brush PlotFillBrush { get; set; } = Brushes.Black;
		public double LineThickness { get; set; } = 1.0;
		public string DirectionLabel { get; set; } = "";
		public double ArrowMagnitudeMinVal { get; set; }
		public double ArrowMagnitudeMaxVal { get; set; } = 50;
		public bool ArrowMagnitudeAutoSize { get; set; } = true;
		public double GlyphSize { get; set; } = 20;
		public double LabelFontSize { get; set; } = 11;
		public HemisphereType PlotHemisphere { get; set; } = HemisphereType.SH;
		public bool DirectionOnly { get; set; }
		public bool FutureOnly { get; set; }

		/// <summary>
		/// Runs the base setup first, then recreates the direction parameters only if they were
		/// never created.
		/// </summary>
		protected override void CreateDataHandler()
		{
			base.CreateDataHandler();

			if (DirRenderRefParams == null)
			{
				DirRenderRefParams = new RenderReferenceParams(this);
			}
		}

		/// <summary>
		/// Called from RenderPlot on every frame, so the data is refreshed each time the plot is
		/// drawn.
		/// </summary>
		public override void UpdateRenderData()
		{
			if (ValueDataSource?.Manager != null && DirectionDataSource?.Manager != null)
			{
				// Prepare times are stamped only when both sources have a manager, which keeps the
				// value and direction stamps in step.
				ValRenderRefParams.CurrentPrepareTime = ValueDataSource.Manager.LastUpdateTime;
				DirRenderRefParams.CurrentPrepareTime = DirectionDataSource.Manager.LastUpdateTime;
			}

			// The axis unit converter comes from the value source's database unit; no unit is
			// applied to the direction series here.
			SetUnitConverterForAxis(ValueDataSource?.DatabaseUnitOfMeasure);

			// Preparation must come first, because ResampleRenderData works on the collections
			// that PrepareRenderData assigns.
			PrepareRenderData();
			ResampleRenderData();
		}

		/// <summary>
		/// Chooses the single-series or all-series path. Any exception is logged and not rethrown,
		/// and UpdateLastPrepare is then skipped, so neither parameter set records a completed
		/// prepare.
		/// </summary>
		protected override void PrepareRenderData()
		{
			try
			{
				if (!ShowAllSeries)
				{
					PrepareSingleRenderSeries();
				}
				else
				{
					PrepareMultipleRenderSeries();
				}

				ValRenderRefParams.UpdateLastPrepare();
				DirRenderRefParams.UpdateLastPrepare();
			}
			catch (Exception ex)
			{
				var mLoggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
				mLoggingService?.LogException(ex, "Error preparing render data: ");
			}
		}

		protected override void PrepareSingleRenderSeries()
		{
			// Both series are requested for the same common range, so their elements share one x
			// extent.
			TupleSeries s = ValueDataSource.GetPrimaryDataSeries(GetCommonRange());
			TupleSeries d = DirectionDataSource.GetPrimaryDataSeries(GetCommonRange());

			// Returning early leaves the previous RenderData and DirRenderData in place. Only both
			// series being empty stops here; one empty series still proceeds.
			if (s == null || d == null) { return; }
			if (s.Tuples.Count == 0 && d.Tuples.Count == 0) { return; }

			// Magnitudes convert with true and directions with false. These are the same flags
			// ResampleRenderData passes for each side.
			var series = ValRenderRefParams.ConvertTupleList(s, true);

			RenderData = new SingleSeriesRenderElementCollection() { Series = series };

			var dirSeries = DirRenderRefParams.ConvertTupleList(d, false);

			DirRenderData = new SingleSeriesRenderElementCollection() { Series = dirSeries };
		}

		protected override void ResampleRenderData()
		{
			ValRenderData?.ResampleData(ValRenderRefParams, true);
			DirRenderData?.ResampleData(DirRenderRefParams, false);
		}

		/// <summary>
		/// Builds one MultiSeriesElementCollection per source from every series in the extent. An
		/// empty or null list on either side aborts before RenderData is touched.
		/// </summary>
		protected override void PrepareMultipleRenderSeries()
		{
			List<TupleSeries> s = ValueDataSource.GetAllDataSeriesForExtent(GetCommonRange());
			List<TupleSeries> d = DirectionDataSource.GetAllDataSeriesForExtent(GetCommonRange());

			if (s == null || s.Count == 0 || d == null || d.Count == 0) { return; }

			MultiSeriesElementCollection rsc = new MultiSeriesElementCollection();
			foreach (TupleSeries l in s)
			{
				PlotRenderElementSeries ser = ValRenderRefParams.ConvertTupleList(l, true);
				rsc.AddSeries(ser);
			}

			// X-value data is prepared before the collection is published, so renderers never see
			// an unprepared multi-series collection.
			rsc.PrepareXValData();
			RenderData = rsc;

			MultiSeriesElementCollection drsc = new MultiSeriesElementCollection();
			foreach (TupleSeries a in d)
			{
				PlotRenderElementSeries ser = DirRenderRefParams.ConvertTupleList(a, false);
				drsc.AddSeries(ser);
			}

			drsc.PrepareXValData();
			DirRenderData = drsc;
		}

		protected override void PrepareXValData()
		{
			ValRenderData?.PrepareXValData();
			DirRenderData?.PrepareXValData();
		}

		/// <summary>
		/// Draws nothing when the control is hidden, a scale is missing or either data source is
		/// missing. These checks return before the clip is pushed, so no Pop is owed.
		/// </summary>
		public override void RenderPlot(DrawingContext dc, Size canvasSize)
		{
			bool clipPushed = false;
			try
			{
				if (Visibility != Visibility.Visible)
				{
					return;
				}

				if (CommonScale == null || DependentScale == null)
				{
					return;
				}

				if (ValueDataSource == null || DirectionDataSource == null)
				{
					return;
				}

				Rect r = new Rect(new Point(0, 0), canvasSize);

				// Clips all glyphs to the canvas. The matching Pop happens either at the end of
				// the try block or in the catch.
				dc.PushClip(new RectangleGeometry(r));
				clipPushed = true;

				// Worked example with GlyphSize 20: LabelledPointer gives 20 × 0.65 + 2 = 15,
				// ScaledArrow gives the arrow figure width 10, and every other style gives 10.
				double perimeter;
				switch (PlotStyle)
				{
					case VectorPlotType.LabelledPointer:
						perimeter = GlyphSize * 0.65 + 2;
						break;
					case VectorPlotType.ScaledArrow:
						perimeter = ArrowElementWidth;
						break;
					default:
						perimeter = (GlyphSize * 0.5);
						break;
				}

				if (ShowAllSeries)
				{
					// In all-series mode, the summary circle is GlyphSize + 8 but at most 80% of
					// the canvas height. Example: GlyphSize 20 on a 30-pixel canvas gives 28,
					// capped to 24.
					double sz = GlyphSize + 8;

					if (sz > canvasSize.Height * 0.8)
					{
						sz = canvasSize.Height * 0.8;
					}

					perimeter = sz;
				}

				// The perimeter reaches both parameter sets before UpdateRenderData, so
				// preparation and resampling use this frame's element size.
				ValRenderRefParams.CurrentElementPerimeter = perimeter;
				DirRenderRefParams.CurrentElementPerimeter = perimeter;

				UpdateRenderData();

				LinePen = new Pen(LineBrush, LineThickness);

				if (PlotCanvas != null)
				{
					RenderOptions.SetEdgeMode(PlotCanvas, EdgeMode.Unspecified);
				}

				// Summary circles are drawn only when the value source holds more than one series.
				// A single series in all-series mode uses the primary style renderer.
				if (ShowAllSeries && ValueDataSource.AllDataSeries.Count > 1)
				{
					RenderMultiSeriesPlot(dc, canvasSize, perimeter);
				}
				else
				{
					RenderPrimarySeriesPlot(dc, canvasSize, perimeter);
				}

				// The flag is cleared before Pop so that, if anything fails afterwards, the catch
				// does not pop the clip a second time.
				clipPushed = false;
				dc.Pop();
			}
			catch (Exception ex)
			{
				// Pops the clip only if it was pushed and not yet popped, keeping the
				// DrawingContext stack balanced after a failure.
				if (clipPushed)
				{
					dc.Pop();
				}

				var mLoggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
				mLoggingService?.LogException(ex, "Error render the plot for vector plot: ");
			}
		}

		/// <summary>
		/// Dispatches on PlotStyle; any style other than the three listed draws nothing.
		/// </summary>
		protected void RenderPrimarySeriesPlot(DrawingContext dc, Size canvasSize, double elementPerimeter)
		{
			if (ValRenderData == null) { return; }

			if (PlotStyle == VectorPlotType.LabelledPointer)
			{
				RenderLabelledPointerPlot(dc, canvasSize, elementPerimeter);
			}
			else if (PlotStyle == VectorPlotType.WindBarb)
			{
				RenderWindBarbPlot(dc, canvasSize, elementPerimeter);
			}
			else if (PlotStyle == VectorPlotType.ScaledArrow)
			{
				RenderScaledArrowPlot(dc, canvasSize, elementPerimeter);
			}
		}

		/// <summary>
		/// Returns without drawing when there are no magnitude elements. Otherwise each displayable
		/// element is paired with the direction element found at its x position.
		/// </summary>
		protected void RenderMultiSeriesPlot(DrawingContext dc, Size canvasSize, double elementPerimeter)
		{
			List<IXPosElement> mags = ValRenderData.AllXPosElements();
			if (!mags.Any()) { return; }
			double mval = mags.Max(p => p.MaxVal);
			double noval = mags.Min(p => p.MinVal);

			double minMagnitude = ArrowMagnitudeAutoSize ? Math.Floor(noval) : ArrowMagnitudeMinVal;
			double maxMagnitude = ArrowMagnitudeAutoSize ? Math.Ceiling(mval) : ArrowMagnitudeMaxVal;

			foreach (var magnitude in mags)
			{
				if (!magnitude.ValidForDisplay) { continue; }

				// The direction lookup may yield null; RenderMultiItemGlyph then draws the circle
				// and labels without direction markers.
				IXPosElement direction = DirRenderData.PointForXPos(magnitude.RenderXPos, 0, true);

				RenderMultiItemGlyph(dc, canvasSize, magnitude, direction, minMagnitude, maxMagnitude, elementPerimeter);
			}
		}

		/// <summary>
		/// Draws a light circle at the element's x position, centred vertically, with the element's
		/// max value above a divider and its min value below. A small green tick on the rim is
		/// added for every direction value at that position.
		/// </summary>
		private void RenderMultiItemGlyph(DrawingContext dc, Size canvasSize, IXPosElement magnitude, IXPosElement direction, double minMagnitude, double maxMagnitude, double elementSize)
		{
			Point centre = new Point(magnitude.RenderXPos, canvasSize.Height / 2.0);

			dc.DrawEllipse(Brushes.WhiteSmoke, _greyPen, centre, elementSize / 2.0, elementSize / 2.0);

			// Converts the usable pixel height into points (72 per 96 pixels) for half the circle.
			// Example: elementSize 28 gives (26.6 − 3) / 2 × 0.75 = 8.85.
			double fs = ((elementSize * 0.95) - 2.0 - 1) / 2.0 / 96 * 72;
			FormattedText maxText = GetBoldLegendFormattedText(magnitude.MaxVal.ToString("0"), fs, Brushes.Black);
			FormattedText minText = GetBoldLegendFormattedText(magnitude.MinVal.ToString("0"), fs, Brushes.Black);

			double xl = centre.X - maxText.Width / 2;
			// The max label sits 2 pixels above the centre line. The next step moves down by its
			// height plus 3, so the min label starts 1 pixel below centre.
			double yt = centre.Y - (maxText.Height + 2);

			Point loc = new Point(xl, yt);
			dc.DrawText(maxText, loc);

			xl = centre.X - minText.Width / 2;
			yt += maxText.Height + 3;

			loc = new Point(xl, yt);
			dc.DrawText(minText, loc);

			// The divider is as wide as the wider label plus 4 pixels, centred on the circle.
			double l = Math.Max(minText.Width, maxText.Width) + 4;
			Point p1 = new Point(centre.X - (l / 2.0), centre.Y);
			Point p2 = new Point(centre.X + (l / 2.0), centre.Y);

			dc.DrawLine(_blackPen, p1, p2);

			// The marker is a 2-by-3 rectangle straddling the top of the circle (from 2 above the
			// rim to 1 below). Rotating it about the centre moves it around the rim.
			Point marker1 = new Point(centre.X - 1, centre.Y - (elementSize / 2.0) - 2);
			Point marker2 = new Point(centre.X + 1, centre.Y - (elementSize / 2.0) + 1);
			Rect markerRect = new Rect(marker1, marker2);

			if (direction?.AllElements == null) { return; }

			foreach (PlotRenderElement avg in direction.AllElements)
			{
				double dirVal = avg.DisplayValue;

				if (DirectionType == VectorPlotDirectionType.Meteorological)
				{
					// Meteorological directions are turned by 180 degrees so the marker sits on
					// the opposite side of the circle.
					dirVal += 180;
				}

				// Each marker gets its own rotation and is popped straight away, so rotations
				// never accumulate across direction values.
				dc.PushTransform(new RotateTransform(dirVal, centre.X, centre.Y));

				dc.DrawRectangle(Brushes.ForestGreen, null, markerRect);

				dc.Pop();
			}
		}

		/// <summary>
		/// Builds a degree label for a direction element that holds several values. When the spread
		/// exceeds 180 degrees and every value lies near north, it reports the arc the short way
		/// round through zero.
		/// </summary>
		private string DetermineArc(IXPosElement direction)
		{
			double min = direction.MinVal;
			double max = direction.MaxVal;

			if (direction.AllElements == null || !direction.AllElements.Any()) { return ""; }

			// A single value is padded to three digits, for example 45 becomes "045°".
			if (direction.AllElements.Count == 1) { return $"{direction.AllElements[0].DisplayValue:000}°"; }

			if (max - min > 180)
			{
				// With exactly two values, the order is swapped so the label runs from the larger
				// to the smaller, for example "350 - 010°".
				if (direction.AllElements.Count == 2) { return $"{max:000} - {min:000}°"; }

				int count = direction.AllElements.Count;
				double mid = min + ((max - min) / 2);

				// Counts the values within 90 degrees of either end of the 0–360 range, measured
				// from the midpoint of the spread.
				int c = direction.AllElements.Count(p => (p.DisplayValue >= mid + 90 && p.DisplayValue <= 360) || (p.DisplayValue >= 0 && p.DisplayValue <= mid - 90));

				// Worked example: values 5, 10 and 350 give mid 177.5. All three lie at or above
				// 267.5 or at or below 87.5, so min becomes 350 and max becomes 10, giving "350 -
				// 010°".
				if (c == count)
				{
					min = direction.AllElements.Where(p => p.DisplayValue >= mid + 90 && p.DisplayValue <= 360).Min(p => p.DisplayValue);
					max = direction.AllElements.Where(p => p.DisplayValue <= mid - 90 && p.DisplayValue >= 0).Max(p => p.DisplayValue);
				}
			}

			return $"{min:000} - {max:000}°";
		}

		#region "Scaled Arrow - Methods and Properties"

		/// <summary>
		/// WPF path markup for an arrow in a 10-by-60 unit box: the shaft runs down x = 5 and the
		/// head points to y = 60. The height and width fields below must match these extents,
		/// because scaling and the pivot are derived from them.
		/// </summary>
		private static string arrowGeometry = "F1 M5,0 L5,50 L1,47 L5,60 L9,47 L5,50";
		private static double totalArrowFigureHeight = 60;
		private static double totalArrowFigureWidth = 10;

		/// <summary>
		/// Both origins are the figure centre (5, 30). The arrow is therefore pivoted and scaled
		/// about its middle regardless of RotateType.
		/// </summary>
		protected Point ArrowMidOrigin => new Point(totalArrowFigureWidth / 2.0, totalArrowFigureHeight / 2);
		protected Point ArrowScaleOrigin => new Point(totalArrowFigureWidth / 2.0, totalArrowFigureHeight / 2);

		protected double ArrowElementHeight => totalArrowFigureHeight;
		protected double ArrowElementWidth => totalArrowFigureWidth;

		protected bool ArrowFlipVertical => (DirectionType == VectorPlotDirectionType.Meteorological);
		protected Point ArrowTransformOffset => ArrowMidOrigin;

		private string GetArrowGeometryString()
		{
			return arrowGeometry;
		}

		/// <summary>
		/// Draws one arrow per displayable magnitude, rotated by the matching direction and sized
		/// within the range chosen below.
		/// </summary>
		protected virtual void RenderScaledArrowPlot(DrawingContext dc, Size canvasSize, double elementPerimeter)
		{
			double maxHeight = canvasSize.Height;
			double totalMaxHeight = maxHeight * 0.95;

			if (RotateType == VectorPlotRotateType.Tip || RotateType == VectorPlotRotateType.Tail)
			{
				totalMaxHeight = totalMaxHeight / 2.0;
			}

			// Worked example: a 100-pixel canvas gives 95 / 60 ≈ 1.58. With Tip or Tail rotation
			// it gives 47.5 / 60 ≈ 0.79, since the arrow extends from the centre in only one
			// direction.
			double scaleFactor = (totalMaxHeight / ArrowElementHeight);
			double lineThickness = LineThickness;

			double yc = canvasSize.Height / 2.0;
			List<IXPosElement> magElements = ValRenderData.AllXPosElements();

			if (!magElements.Any()) { return; }

			// Auto-size takes the range from the data shown; otherwise the configured limits are
			// used. ItemScaleFactor needs this state set before any item is drawn.
			if (ArrowMagnitudeAutoSize)
			{
				_arrowSeriesMaxVal = magElements.Max(p => p.MaxVal);
				_arrowSeriesMinVal = magElements.Min(p => p.MinVal);
				_arrowScaleRange = _arrowSeriesMaxVal - _arrowSeriesMinVal;
			}
			else
			{
				_arrowSeriesMaxVal = ArrowMagnitudeMaxVal;
				_arrowSeriesMinVal = ArrowMagnitudeMinVal;
				_arrowScaleRange = ArrowMagnitudeMaxVal - ArrowMagnitudeMinVal;
			}

			Pen arrowPen = new Pen(LineBrush, lineThickness);

			foreach (IXPosElement magElement in magElements)
			{
				if (!magElement.ValidForDisplay) { continue; }

				IXPosElement direction = DirRenderData.PointForXPos(magElement.RenderXPos, 0, true);

				Point tipOrigin = new Point(magElement.RenderXPos, yc);

				// A missing direction element draws the arrow at 0 degrees.
				double angle = direction?.SingleVal ?? 0;
				RenderScaledArrowItem(dc, tipOrigin, magElement.SingleVal, angle, maxHeight, scaleFactor, arrowPen);
			}
		}

		/// <summary>
		/// Each arrow is scaled by ItemScaleFactor. A magnitude of zero or below instead draws a
		/// circle of radius 4 scaled by the uncorrected scaleFactor.
		/// </summary>
		protected void RenderScaledArrowItem(DrawingContext dc, Point centrePoint, double magnitude, double angle, double maxHeight, double scaleFactor, Pen linePen)
		{
			double hScaleFactor = scaleFactor;
			double vScaleFactor = scaleFactor;

			hScaleFactor = vScaleFactor = ItemScaleFactor(scaleFactor, magnitude);

			if (DirectionType == VectorPlotDirectionType.Meteorological)
			{
				// A negative vertical scale flips the arrow so meteorological directions point the
				// opposite way.
				vScaleFactor *= -1;
			}

			if (magnitude <= 0)
			{
				double f = 4.0;

				dc.PushTransform(new ScaleTransform(scaleFactor, scaleFactor, centrePoint.X, centrePoint.Y));
				dc.DrawEllipse(null, linePen, centrePoint, f, f);
				dc.Pop();
				return;
			}

			// The transforms apply from innermost outward: the figure is scaled about its centre,
			// rotated about its centre, then translated so the centre lands on centrePoint. The
			// three Pops must match these three pushes.
			dc.PushTransform(new TranslateTransform(centrePoint.X - ArrowTransformOffset.X, centrePoint.Y - ArrowTransformOffset.Y));
			dc.PushTransform(new RotateTransform(angle, ArrowTransformOffset.X, ArrowTransformOffset.Y));
			dc.PushTransform(new ScaleTransform(hScaleFactor, vScaleFactor, ArrowTransformOffset.X, ArrowTransformOffset.Y));

			dc.DrawGeometry(ArrowFillBrush, linePen, Geometry.Parse(GetArrowGeometryString()));

			dc.Pop();
			dc.Pop();
			dc.Pop();
		}

		/// <summary>
		/// Shrinks arrows linearly from full size at the series maximum to 40% at the minimum.
		/// Example: range 0–50 with value 25 gives sc 0.5, so the factor is 0.7 × mainScaleFactor.
		/// A zero range keeps every arrow at full size.
		/// </summary>
		private double ItemScaleFactor(double mainScaleFactor, double value)
		{
			double mxd = _arrowSeriesMaxVal - value;
			double sc = _arrowScaleRange != 0 ? mxd / _arrowScaleRange : 0;

			return ((100.0 - (60.0 * sc)) / 100.0) * mainScaleFactor;
		}

		#endregion

		#region "Labelled Pointer - Methods and Properties"

		/// <summary>
		/// The central circle's radius is 0.325 × GlyphSize (6.5 for a glyph of 20). A missing
		/// direction draws the pointer at 0 degrees.
		/// </summary>
		private void RenderLabelledPointerPlot(DrawingContext dc, Size canvasSize, double elementPerimeter)
		{
			Pen ellipsePen = new Pen(LineBrush, 1.0);
			Pen arrowPen = new Pen(ArrowFillBrush, 1.0);

			double rad = GlyphSize / 2.0 * 0.65;

			double cy = canvasSize.Height / 2.0;

			List<IXPosElement> labelElements = ValRenderData.AllXPosElements();

			foreach (var labelElement in labelElements)
			{
				if (!labelElement.ValidForDisplay) { continue; }

				IXPosElement dirElement = DirRenderData.PointForXPos(labelElement.RenderXPos, 0, true);
				Point centre = new Point(labelElement.RenderXPos, cy);

				double dir = dirElement?.SingleVal ?? 0;

				Rect box = GetGlyphBoundingBox(centre);
				RenderLabelledPointerItem(dc, box, centre, labelElement.SingleVal, dir, arrowPen, ellipsePen, rad);
			}
		}

		private void RenderLabelledPointerItem(DrawingContext dc, Rect boundingBox, Point centre, double magnitude, double direction, Pen arrowPen, Pen ellipsePen, double ellipseRadius)
		{
			// The pointer is a four-segment outline inside the glyph box: from the top left at 45%
			// of the half-width, down to the bottom centre, up to the top right, and into a notch
			// 10% below the top centre. At 0 degrees its tip points down.
			Point p0 = new Point(centre.X - (0.45 * boundingBox.Width / 2.0), boundingBox.Top);

			PathSegmentCollection segs = new PathSegmentCollection
			{
				new LineSegment(new Point(centre.X, boundingBox.Bottom), true),
				new LineSegment(new Point(centre.X + (0.45 * boundingBox.Width / 2.0), boundingBox.Top), true),
				new LineSegment(new Point(centre.X, boundingBox.Top + (boundingBox.Height * 0.1)), true),
				new LineSegment(p0, true)
			};

			PathFigure figure = new PathFigure
			{
				StartPoint = p0,
				Segments = segs
			};

			PathFigureCollection c = new PathFigureCollection
			{
				figure
			};

			PathGeometry arrow = new PathGeometry
			{
				Figures = c,
				FillRule = FillRule.Nonzero
			};

			// Only the pointer is rotated. The circle and the label are drawn afterwards without
			// rotation, covering the pointer's centre and staying upright.
			dc.PushTransform(new RotateTransform(direction, centre.X, centre.Y));
			dc.DrawGeometry(ArrowFillBrush, arrowPen, arrow);
			dc.Pop();

			dc.DrawEllipse(PlotFillBrush, ellipsePen, centre, ellipseRadius, ellipseRadius);

			string labelText = magnitude.ToString("0");

			// With DirectionOnly, the magnitude text is replaced by the compass sector of the
			// direction, for example 90 degrees shows E.
			if (DirectionOnly)
			{
				labelText = GetCompassDir(direction);
			}

			Typeface tFace = new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.DemiBold, FontStretches.Normal);
			// Uses the canvas's pixels-per-dip when a PlotCanvas exists and 1 otherwise, so text
			// stays sharp on scaled displays.
			FormattedText text = new FormattedText(labelText, CultureInfo.GetCultureInfo("en-us"),
				FlowDirection.LeftToRight, tFace, LabelFontSize, Brushes.Black, PlotCanvas != null ? VisualTreeHelper.GetDpi(PlotCanvas).PixelsPerDip : 1d);

			Point textLocation = new Point(centre.X - (text.Width / 2.0), centre.Y - (text.Height / 2.0));

			dc.DrawText(text, textLocation);
		}

		/// <summary>
		/// A GlyphSize square centred on the given point; the pointer outline is derived from it.
		/// </summary>
		protected Rect GetGlyphBoundingBox(Point centre)
		{
			return new Rect(centre.X - (GlyphSize / 2.0), centre.Y - (GlyphSize / 2.0), GlyphSize, GlyphSize);
		}

		#endregion

		#region "Wind barb - Methods and Properties"

		// Wind barb icon defining geometry and dimensions
		private static string straightLineGeometry = "F1 M16,5 L16,55";
		/// <summary>
		/// Barb figures span 16 by 63 units: the shaft runs along x = 16 down to y = 55, and the
		/// ring drawn at (16, 59) with radius 4 reaches y = 63.
		/// </summary>
		private static double totalBarbHeight = 63;
		private static double totalBarbWidth = 16;

		/// <summary>
		/// Ordered by speed band: entry n serves speeds from 3 + 5n up to just below 8 + 5n, as
		/// computed in GetFigureGeometryString.
		/// </summary>
		private static readonly string[] barbGeometries =
		{
			"F1 M16,55 L16,5 M8,7 L16,10",
			"F1 M16,55 L16,5 M0,0 L16,5",
			"F1 M16,55 L16,5 M0,0 L16,5 M8,7 L16,10",
			"F1 M16,55 L16,5 M0,0 L16,5 M0,5 L16,10",
			"F1 M16,55 L16,5 M0,0 L16,5 M0,5 L16,10 M6,12 L16,15",
			"F1 M16,55 L16,5 M0,0 L16,5 M0,5 L16,10 M0,10 L16,15",
			"F1 M16,55 L16,5 M0,0 L16,5 M0,5 L16,10 M0,10 L16,15 M6,17 L16,20",
			"F1 M16,55 L16,5 M0,0 L16,5 M0,5 L16,10 M0,10 L16,15 M0,15 L16,20",
			"F1 M16,55 L16,5 M0,0 L16,5 M0,5 L16,10 M0,10 L16,15 M0,15 L16,20 M6,22 L16,25",
			"F1 M16,55 L16,0 L0,0 L16,10",
			"F1 M16,55 L16,0 L0,0 L16,10 M6,8 L16,15",
			"F1 M16,55 L16,0 L0,0 L16,10 M0,5 L16,15",
			"F1 M16,55 L16,0 L0,0 L16,10 M0,5 L16,15 M6,14 L16,20",
			"F1 M16,55 L16,0 L0,0 L16,10 M0,5 L16,15 M0,10 L16,20",
			"F1 M16,55 L16,0 L0,0 L16,10 M0,5 L16,15 M0,10 L16,20 M16,25 L6,19",
			"F1 M16,55 L16,0 L0,0 L16,10 M0,5 L16,15 M0,10 L16,20 M16,25 L0,15",
			"F1 M16,55 L16,0 L0,0 L16,10 M0,5 L16,15 M0,10 L16,20 M16,25 L0,15 M6,24 L16,30",
			"F1 M16,55 L16,0 L0,0 L16,10 M0,5 L16,15 M0,10 L16,20 M16,25 L0,15 M0,20 L16,30",
			"F1 M16,55 L16,0 L0,0 L16,10 M0,5 L16,15 M0,10 L16,20 M16,25 L0,15 M0,20 L16,30 M6,29 L16,35",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M6,19 L16,25",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M0,15 L16,25",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M0,15 L16,25 M6,24 L16,30",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M0,15 L16,25 M0,20 L16,30",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M0,15 L16,25 M0,20 L16,30 M6,29 L16,35",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M0,15 L16,25 M0,20 L16,30 M0,25 L16,35",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M0,15 L16,25 M0,20 L16,30 M0,25 L16,35 M6,34 L16,40",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M0,15 L16,25 M0,20 L16,30 M0,25 L16,35 M0,30 L16,40",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M0,15 L16,25 M0,20 L16,30 M0,25 L16,35 M0,30 L16,40 M6,39 L16,45",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M6,22 L16,27",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M0,18 L16,27",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M0,18 L16,27 M6,26 L16,32",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M0,18 L16,27 M0,23 L16,32",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M0,18 L16,27 M0,23 L16,32 M6,32 L16,37",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M0,18 L16,27 M0,23 L16,32 M0,28 L16,37",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M0,18 L16,27 M0,23 L16,32 M0,28 L16,37 M6,37 L16,42",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M0,18 L16,27 M0,23 L16,32 M0,28 L16,37 M0,33 L16,42",
			"F1 M 16,55 L16,0 L0,0 L0,10 L16,10 M16,14 L1,14 L16,22 M0,18 L16,27 M0,23 L16,32 M0,28 L16,37 M0,33 L16,42 M6,42 L16,47",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M6,28 L16,34",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,34",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,34 M6,33 L16,39",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,34 M0,29 L16,39",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,34 M0,29 L16,39 M6,38 L16,44",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,34 M0,29 L16,39 M0,34 L16,44",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,34 M0,29 L16,39 M0,34 L16,44 M6,43 L16,49",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,34 M0,29 L16,39 M0,34 L16,44 M0,39 L16,49",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,34 M0,29 L16,39 M0,34 L16,44 M0,39 L16,49 M6,48 L16,54",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M6,31 L16,36",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M0,27 L16,36",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M0,27 L16,36 M6,34 L16,40",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M0,27 L16,36 M0,31 L16,40",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M0,27 L16,36 M0,31 L16,40 M6,38 L16,44",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M0,27 L16,36 M0,31 L16,40 M0,35 L16,44",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M0,27 L16,36 M0,31 L16,40 M0,35 L16,44 M6,42 L16,48",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M0,27 L16,36 M0,31 L16,40 M0,35 L16,44 M0,39 L16,48",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M16,24 L1,24 L16,32 M0,27 L16,36 M0,31 L16,40 M0,35 L16,44 M0,39 L16,48 M6,46 L16,52",
			"F1 M 16,55 L16,0 L0,0 L0,9 L16,9 M0,12 L16,12 L16,21 L0,21 L0,12 M0,24 L16,24 L16,33 L0,33 L0,24"
		};

		/// <summary>
		/// TipOrigin is the centre of the ring at the barb's foot, so Tip rotation pivots each barb
		/// about its station circle.
		/// </summary>
		protected Point TipOrigin => new Point(totalBarbWidth, totalBarbHeight - 4);
		protected virtual Point MidOrigin => new Point(totalBarbWidth, totalBarbHeight / 2);
		protected Point TailOrigin => new Point(totalBarbWidth, 0);
		protected Point ScaleOrigin => new Point(totalBarbWidth, totalBarbHeight / 2);

		protected double ElementHeight => totalBarbHeight;
		protected virtual double ElementWidth => totalBarbWidth;

		protected bool FlipVertical
		{
			get
			{
				if (DirectionType == VectorPlotDirectionType.Meteorological)
				{
					return true;
				}

				return false;
			}
		}

		protected bool FlipHorizontal
		{
			get
			{
				if (PlotHemisphere == HemisphereType.SH)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Chooses the pivot for translation, rotation and scaling from RotateType. Unlisted values
		/// fall back to the middle.
		/// </summary>
		protected Point TransformOffset
		{
			get
			{
				switch (RotateType)
				{
					case VectorPlotRotateType.Tip:
						return TipOrigin;
					case VectorPlotRotateType.Middle:
						return MidOrigin;
					case VectorPlotRotateType.Tail:
						return TailOrigin;
				}

				return MidOrigin;
			}
		}

		/// <summary>
		/// Speeds of 2 or below use the plain shaft, and speeds above 302 use the final entry.
		/// Otherwise the index is (speed − 3) / 5, truncated: 10 gives 1, 302 gives 59, and 2.5
		/// gives 0 because the cast truncates −0.1 toward zero.
		/// </summary>
		public static string GetFigureGeometryString(double windspeed)
		{
			string g = straightLineGeometry;

			if (windspeed > 2)
			{
				if (windspeed > 302)
				{
					g = barbGeometries[barbGeometries.Length - 1];
				}
				else
				{
					int stepIndx = (int)((windspeed - 3) / 5);
					g = barbGeometries[stepIndx];
				}
			}

			return g;
		}

		/// <summary>
		/// The barb height is capped by GlyphSize. Example: a 100-pixel canvas with GlyphSize 20
		/// gives a scale of 20 / 63 ≈ 0.32.
		/// </summary>
		private void RenderWindBarbPlot(DrawingContext dc, Size canvasSize, double elementPerimeter)
		{
			double maxHeight = canvasSize.Height;
			double totalMaxHeight = maxHeight * 0.95;

			if (RotateType == VectorPlotRotateType.Tip || RotateType == VectorPlotRotateType.Tail)
			{
				totalMaxHeight = totalMaxHeight / 2.0;
			}

			if (GlyphSize < totalMaxHeight)
			{
				totalMaxHeight = GlyphSize;
			}

			double scaleFactor = totalMaxHeight / ElementHeight;
			double lineThickness = LineThickness;

			double yc = canvasSize.Height / 2.0;
			Pen linePen = new Pen(LineBrush, lineThickness);

			List<IXPosElement> magElements = ValRenderData.AllXPosElements();

			foreach (IXPosElement magElement in magElements)
			{
				if (!magElement.ValidForDisplay) { continue; }

				IXPosElement direction = DirRenderData.PointForXPos(magElement.RenderXPos, 0, true);

				Point tipOrigin = new Point(magElement.RenderXPos, yc);

				// A missing direction element draws the barb at 0 degrees.
				double angle = direction?.SingleVal ?? 0;

				RenderWindBarbItem(dc, tipOrigin, magElement.SingleVal, angle, maxHeight, scaleFactor, linePen);
			}
		}

		/// <summary>
		/// Calm values (zero or below) draw only a circle of radius 4 scaled about the point.
		/// Otherwise the barb geometry is chosen by speed and drawn with the same
		/// translate-rotate-scale nesting as the arrows.
		/// </summary>
		protected void RenderWindBarbItem(DrawingContext dc, Point centrePoint, double value, double angle, double maxHeight, double scaleFactor, Pen linePen)
		{
			if (value <= 0)
			{
				const double sz = 4.0;

				dc.PushTransform(new ScaleTransform(scaleFactor, scaleFactor, centrePoint.X, centrePoint.Y));
				dc.DrawEllipse(null, linePen, centrePoint, sz, sz);
				dc.Pop();

				return;
			}

			dc.PushTransform(new TranslateTransform(centrePoint.X - TransformOffset.X, centrePoint.Y - TransformOffset.Y));
			dc.PushTransform(new RotateTransform(angle, TransformOffset.X, TransformOffset.Y));

			double vf = scaleFactor;
			double hf = scaleFactor;

			if (PlotHemisphere == HemisphereType.NH)
			{
				// In the northern hemisphere the figure is mirrored horizontally, so the barbs
				// fall on the other side of the shaft.
				hf = -1 * hf;
			}

			if (DirectionType == VectorPlotDirectionType.Meteorological)
			{
				// Meteorological directions flip the figure vertically.
				vf = -1 * vf;
			}

			dc.PushTransform(new ScaleTransform(hf, vf, TransformOffset.X, TransformOffset.Y));
			dc.DrawGeometry(Brushes.Transparent, linePen, Geometry.Parse(GetFigureGeometryString(value)));
			// Draws the ring at the foot of the shaft inside the same transforms, so it rotates
			// and scales with the barb.
			dc.DrawEllipse(Brushes.Transparent, linePen, new Point(ElementWidth, ElementHeight - 4), 4, 4);

			dc.Pop();
			dc.Pop();
			dc.Pop();
		}
		#endregion

		/// <summary>
		/// The legend reserves two specimen elements for this plot.
		/// </summary>
		public override int GetSpecimenElementCount()
		{
			return 2;
		}

		/// <summary>
		/// Builds the legend text for the elements under currentXPos and widens renderRect so the
		/// text fits. Failures are logged and leave the previously stored text in place.
		/// </summary>
		public override void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth,
			DateTime currentValidityTime, double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize)
		{
			try
			{
				string str = Label + ": - ";

				// Pointer and arrow styles widen the lookup width by GlyphSize, because their
				// glyphs are wider than the marker.
				double plotCount = markerWidth;
				if (PlotStyle == VectorPlotType.LabelledPointer || PlotStyle == VectorPlotType.ScaledArrow)
				{
					plotCount += GlyphSize;
				}

				IXPosElement magnitude = ValRenderData?.PointForXPos(currentXPos, plotCount, false);
				IXPosElement direction = null;
				IXPosElement colVal = null;
				if (magnitude != null && !magnitude.IsNullValue)
				{
					direction = DirRenderData?.PointForXPos(magnitude.RenderXPos, 0, true);
					// A colour value is fetched only when this instance is a
					// ColourBinScaledVectorPlotCtrl; for any other type the cast yields null and
					// no colour part is added.
					colVal = (this as ColourBinScaledVectorPlotCtrl)?.GetColourationElement(magnitude.RenderXPos);
				}

				// Without a usable direction, the text stays as the label followed by ": - ".
				if (direction != null && !direction.IsNullValue)
				{
					string dateStr = GetLegendTimestampString(magnitude.RenderTime, true);
					string uom = DependentScale.GetAxisUnit().Symbol;

					// A single direction is padded to three digits; several directions become an
					// arc from DetermineArc.
					string dirStr = !direction.IsMultiVal ? $"{direction.SingleVal:000}°" : DetermineArc(direction);

					string colourStr = "";
					if (colVal != null && !colVal.IsNullValue)
					{
						colourStr = " / " + colVal.SingleVal.ToString("00");
					}

					if (ShowAllSeries && magnitude.IsMultiVal)
					{
						// All-series mode with several values shows the magnitude as a min–max
						// range, for example "Label: (time) = 4 - 12kn / 350 - 010°".
						str = $"{Label}: ({dateStr}) = {magnitude.MinVal.ToString(ValueRenderFormat)} - {magnitude.MaxVal.ToString(ValueRenderFormat)}{uom} / {dirStr}";
					}
					else
					{
						str = $"{Label}: ({dateStr}) = {magnitude.SingleVal.ToString(ValueRenderFormat)}{uom} / {dirStr} {colourStr}";
					}
				}

				// Calculate the origin point to render the legend text.
				double xposs = renderRect.Left + 2 + specimenWidth;
				_textPoint = new Point(xposs, renderRect.Top + 2);

				_labelText = GetNormalLegendFormattedText(str, fontSize, itemTxtBrush);

				double w = specimenWidth + 2 + _labelText.Width;

				// renderRect is passed by reference, so widening it here reports the needed width
				// back to the caller.
				if (w > renderRect.Width)
				{
					renderRect.Width = w;
				}
			}
			catch (Exception ex)
			{
				var mLoggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
				mLoggingService?.LogException(ex, "Error retrieving scrub data for vector plot: ");
			}
		}

		public override void DrawSpecimenComponent(DrawingContext dc)
		{
			dc.DrawText(_labelText, _textPoint);
		}

		/// <summary>
		/// Non-vector plots stop after the base settings. DirectionDataSource must already be
		/// assigned, because its ShowExtendedData is set at the end.
		/// </summary>
		public override void SetPlot(EcChartDefinition.Plot.Plot plot)
		{
			base.SetPlot(plot);

			if (!(plot is VectorPlot vp)) { return; }

			LineBrush = new SolidColorBrush(vp.LineColourInColor);
			ArrowFillBrush = new SolidColorBrush(vp.ArrowFillColourInColor);
			PlotFillBrush = new SolidColorBrush(vp.PlotFillColourInColor);
			LineThickness = vp.LineThickness;
			PlotStyle = vp.PlotStyle;
			RotateType = vp.RotatePoint;
			DirectionType = vp.DirectionType;
			DirectionLabel = vp.DirectionLabel;
			ArrowMagnitudeAutoSize = vp.ArrowMagnitudeAutoSize;
			ArrowMagnitudeMaxVal = vp.ArrowMagnitudeMaxVal;
			ArrowMagnitudeMinVal = vp.ArrowMagnitudeMinVal;
			GlyphSize = vp.GlyphSize;
			LabelFontSize = vp.LabelFontSize;
			DirectionDataSource.ShowExtendedData = ShowExtendedData;
		}
	}
}
