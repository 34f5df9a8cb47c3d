/*
 * A WPF canvas that draws its background, each plot in Plots and a dashed line at the current
 * time, and runs a scrub marker that follows the mouse. On mouse enter it creates a
 * PlotScrubAdorner on itself and, when all-band scrubbing is on, on every other canvas in
 * ChartModel.AllPlotCanvases. Each mouse move converts the X position to a time on the common axis
 * and passes it to each adorner, and mouse leave removes the adorners again. One canvas per scrub
 * shows the timestamp, chosen through _showTimestampInThisRegion before the adorners are created.
 * ShowWaitControl and HideWaitControl add and remove a progress ring overlay sized to the canvas.
 */
using ChartViewer.Components.Plot;
using ChartViewer.Components.ScrubViewer;
using ChartViewer.Model;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace ChartViewer.Containers
{
	public class PlotCanvas : Canvas
	{
		PlotScrubAdorner _adorner;
		readonly List<PlotCanvas> _otherPlotCanvases = new List<PlotCanvas>();
		/// <summary>
		/// Whole-pixel X of the last scrub update; -1 means none yet, so the first move always
		/// updates.
		/// </summary>
		long _lastXLong = -1;

		PlotCanvas _timestampContainerCanvas;
		/// <summary>
		/// Read by InitialiseScrubAdorner, so it must be set before the adorner is created.
		/// </summary>
		bool _showTimestampInThisRegion;

		public List<IPlot> Plots { get; set; } = new List<IPlot>();

		public bool EnableDefaultNowMarker { get; set; } = true;

		Grid _waitCtrl;


		public PlotCanvas()
		{
			ClipToBounds = true;

			this.SizeChanged += OnSizeChanged;

			// Add event handling to capture mouse for scubbing
			this.MouseMove += PlotBandMouseMove;
			this.MouseEnter += PlotBandMouseEnter;
			this.MouseLeave += PlotBandMouseLeave;

			Background = Brushes.Orchid;

		}

		public ChartVisualModel ChartModel { get; set; }

		/// <summary>
		/// Both flags are read from ChartModel on every mouse event, so ChartModel must be set
		/// before the mouse reaches the canvas.
		/// </summary>
		public bool EnableScrubAllBands => ChartModel.ToolsViewModel.EnableAllValuesTooltip;

		public bool EnableScrub => ChartModel.ToolsViewModel.EnableValuesTooltip;

		//Methods for archieving scrubbing behaviour
		public void InitialiseScrubAdorner()
		{
			_adorner = new PlotScrubAdorner(this);
			_adorner.Plots = Plots;
			// ShowTimestamp is copied only when the adorner is created; later changes to the flag
			// need a new adorner.
			_adorner.ShowTimestamp = _showTimestampInThisRegion;

			AdornerLayer.GetAdornerLayer(this).Add(_adorner);
		}

		public void RemoveScrubAdorner()
		{
			AdornerLayer.GetAdornerLayer(this)?.Remove(_adorner);

			_adorner = null;
			// Resetting to -1 makes the first move after re-entry update the adorner even at the
			// same pixel.
			_lastXLong = -1;
		}

		public void OnScrubAdornerMove(Point p, DateTime time)
		{
			if (_adorner == null)
				return;

			var lx = (long)p.X;

			// Moves within the same whole pixel are ignored; X values 120.3 and 120.8 both give
			// 120, so the second is skipped.
			if (lx == _lastXLong)
				return;

			_lastXLong = lx;

			_adorner.XPos = p.X;
			_adorner.CurrentValidityTime = time; 
		}

		void PlotBandMouseEnter(object sender, MouseEventArgs e)
		{
			if (!EnableScrub)
				return;

			// Canvases from an earlier scrub are dropped so each enter rebuilds the list.
			_otherPlotCanvases.Clear();

			if (EnableScrubAllBands)
			{
				//Are we a bottom plot container = if so show timestamp
				foreach (var canvas in ChartModel.AllPlotCanvases)
				{
					if (!Equals(canvas, this))
						_otherPlotCanvases.Add(canvas);

					// After the loop this holds the last canvas in AllPlotCanvases, which may be
					// this canvas, and that one shows the timestamp.
					_timestampContainerCanvas = canvas;
				}

				//Turn on the show timestamps for the bottom plot container
				if (_timestampContainerCanvas != null)
				{
					_timestampContainerCanvas._showTimestampInThisRegion = true;
					// Cleared so the reference is not kept beyond this enter.
					_timestampContainerCanvas = null;
				}
			}
			else
			{
				// Without all-band scrubbing, this canvas shows its own timestamp.
				_showTimestampInThisRegion = true;
			}

			// The flags are set above before any adorner is created, since creation copies them.
			foreach (var otherPlotCanvas in _otherPlotCanvases)
			{
				otherPlotCanvas.InitialiseScrubAdorner();
			}

			InitialiseScrubAdorner();
		}

		void PlotBandMouseLeave(object sender, MouseEventArgs e)
		{
			if (!EnableScrub)
				return;

			RemoveScrubAdorner();
			// Both this canvas and the others reset their timestamp flag so the next enter chooses
			// again.
			_showTimestampInThisRegion = false;

			foreach (var otherPlotCanvas in _otherPlotCanvases)
			{
				otherPlotCanvas.RemoveScrubAdorner();
				otherPlotCanvas._showTimestampInThisRegion = false;
			}

			_otherPlotCanvases.Clear();
		}


		void PlotBandMouseMove(object sender, MouseEventArgs e)
		{
			if (!EnableScrub)
				return;

			var p = e.GetPosition(this);
			// The same X and time are passed to the other canvases, which share CommonAxis.
			var time = ChartModel.CommonAxis.ScreenOffsetToValue(p.X);

			// Marks the move as handled so it does not bubble further.
			e.Handled = true;

			OnScrubAdornerMove(p, time);

			foreach (var otherPlotCanvas in _otherPlotCanvases)
				otherPlotCanvas.OnScrubAdornerMove(p, time);
		}



		/// <summary>
		/// AffectsRender makes changes to these brush and thickness properties re-run OnRender.
		/// </summary>
		public static readonly DependencyProperty BackgroundBrushProperty =
		DependencyProperty.Register("BackgroundBrush",
		typeof(Brush),
		typeof(PlotCanvas),
		new FrameworkPropertyMetadata(Brushes.AntiqueWhite,
		FrameworkPropertyMetadataOptions.AffectsRender));
		public Brush BackgroundBrush
		{
			get { return (Brush)GetValue(BackgroundBrushProperty); }
			set { SetValue(BackgroundBrushProperty, value); }
		}

		public static readonly DependencyProperty BorderBrushProperty =
		   DependencyProperty.Register("BorderBrush",
		   typeof(Brush), typeof(PlotCanvas),
		   new FrameworkPropertyMetadata(Brushes.Black,
		   FrameworkPropertyMetadataOptions.AffectsRender));
		public Brush BorderBrush
		{
			get { return (Brush)GetValue(BorderBrushProperty); }
			set { SetValue(BorderBrushProperty, value); }
		}

		public static readonly DependencyProperty BorderThicknessProperty =
		   DependencyProperty.Register("BorderThickness",
		   typeof(double), typeof(PlotCanvas),
		   new FrameworkPropertyMetadata((double)(0),
		   FrameworkPropertyMetadataOptions.AffectsRender));
		public double BorderThickness
		{
			get { return (double)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}

		protected override void OnRender(DrawingContext dc)
		{
			// Call RenderBackground to render the background 
			RenderBackground(dc);

			foreach (var plot in Plots)
			{
				// Each plot is guarded on its own, so one failing plot is logged while the rest
				// and the now marker still draw.
				try
				{
					plot.RenderPlot(dc, new Size(ActualWidth, ActualHeight));
				}
				catch (Exception ex)
				{
					ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error completing plot: ");
				}
			}

			if (EnableDefaultNowMarker)
				RenderDefaultNowMarker(dc);
		}

		private void RenderDefaultNowMarker(DrawingContext dc)
		{
			// Uses local time against the common axis and draws a full-height dashed blue line
			// there.
			var offset = ChartModel.CommonAxis.ValueToScreenOffset(DateTime.Now);
			var pen = new Pen(Brushes.Blue, 2) { DashStyle = DashStyles.Dash };
			var start = new System.Windows.Point(offset, 0);
			var end = new System.Windows.Point(offset, ActualHeight);
			dc.DrawLine(pen, start, end);
		}


		private void RenderBackground(DrawingContext dc)
		{
			var r = new Rect(new Point(0, 0),
			new Size(ActualWidth, ActualHeight));
			// The border pen uses BorderThickness, which defaults to 0.
			dc.DrawRectangle(BackgroundBrush,
			new Pen(BorderBrush, BorderThickness), r);
		}


		void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			try
			{
				// Keeps the wait overlay covering the whole canvas after a resize.
				if (_waitCtrl != null)
				{
					_waitCtrl.Height = ActualHeight;
					_waitCtrl.Width = ActualWidth;
				}
			}
			catch (Exception)
			{

			}
		}

		public void ShowWaitControl()
		{
			if (_waitCtrl == null)
			{
				_waitCtrl = new Grid();

				_waitCtrl.HorizontalAlignment = HorizontalAlignment.Stretch;
				_waitCtrl.VerticalAlignment = VerticalAlignment.Stretch;
				_waitCtrl.SetValue(Canvas.LeftProperty, 0.0);
				_waitCtrl.SetValue(Canvas.TopProperty, 0.0);
				_waitCtrl.Height = ActualHeight;
				_waitCtrl.Width = ActualWidth;

				_waitCtrl.Background = Brushes.Transparent;

				var prog = new ModernProgressRing();
				// Ring height is canvas height minus 10, limited to 0..70: a 50 high canvas gives
				// 40 and a 200 high one gives 70.
				prog.Height = Math.Max(0, ActualHeight - 10);

				//Limit height of the progress to 70 if ht greater than 70
				if (prog.Height > 70)
					prog.Height = 70;

				prog.Width = prog.Height;
				prog.IsActive = true;
				var r = FindResource("ThreeBounceProgressRingStyle") as Style;
				prog.Style = r;

				prog.Foreground = Brushes.DeepSkyBlue;
				prog.HorizontalAlignment = HorizontalAlignment.Center;
				prog.VerticalAlignment = VerticalAlignment.Center;

				_waitCtrl.Children.Add(prog);

			}


			// Repeated calls reuse the existing overlay and add it only once.
			if (!Children.Contains(_waitCtrl))
				Children.Add(_waitCtrl);

		}

		public void HideWaitControl()
		{
			if (_waitCtrl == null)
				return;

			Children.Remove(_waitCtrl);
			_waitCtrl.Children.Clear();
			// Dropping the overlay makes the next ShowWaitControl build a new one at the current
			// size.
			_waitCtrl = null;

			// Forces a redraw once the overlay is gone.
			InvalidateVisual();
		}
	}
}
