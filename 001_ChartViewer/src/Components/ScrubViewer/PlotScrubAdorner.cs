/*
 * Draws a scrub overlay on a plot canvas: a vertical line at XPos, then a box beside it in which
 * each visible plot shows its value at CurrentValidityTime. The box goes to the right of the line,
 * and is laid out again on the left when it would overflow the right edge and fits there. Setting
 * XPos or CurrentValidityTime forces a redraw. Each plot lays out its specimen through
 * RenderSpecimen, and the adorner later calls DrawSpecimenComponent on top of the box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ChartViewer.Components.Plot;

namespace ChartViewer.Components.ScrubViewer
{
    /// <summary>
    /// Draws over a plot canvas a vertical line at the mouse and, beside it, the value of each
    /// plot at that time.
    /// </summary>
    public class PlotScrubAdorner : Adorner
    {
        private const double FontSize = 11;
        private const double LineHeight = 16;
        private const double SpecimenWidth = 20;
        private const double MarkerWidth = 3;
        private const double Gap = 8;

        private static readonly Pen IndexPen = new Pen(Brushes.DimGray, 1);
        private static readonly Brush BoxBrush = new SolidColorBrush(Color.FromArgb(0xE0, 0xFF, 0xFF, 0xFF));

        private double _xPos;
        private DateTime _currentValidityTime;

        public PlotScrubAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Mouse input passes through the overlay to the canvas beneath, which keeps receiving
            // the moves that drive the scrub.
            IsHitTestVisible = false;
        }

        public List<IPlot> Plots { get; set; } = new List<IPlot>();

        public bool ShowTimestamp { get; set; }

        public double XPos
        {
            get => _xPos;
            set
            {
                _xPos = value;
                InvalidateVisual();
            }
        }

        public DateTime CurrentValidityTime
        {
            get => _currentValidityTime;
            set
            {
                _currentValidityTime = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var size = AdornedElement.RenderSize;
            dc.DrawLine(IndexPen, new Point(XPos, 0), new Point(XPos, size.Height));

            // Plots hidden by their definition are left out of the box.
            var plots = Plots.Where(p => p.Visibility == Visibility.Visible).ToList();
            var box = PlaceSpecimens(plots, XPos + Gap, dc);
            // The flip happens only when the left side has room; otherwise the box stays on the
            // right and may run past the edge.
            if (box.Right > size.Width && XPos - Gap - box.Width >= 0)
                box = PlaceSpecimens(plots, XPos - Gap - box.Width, dc);

            // The box is drawn after layout and before the specimens, so each plot's specimen
            // appears on top of it.
            if (plots.Count > 0)
            {
                dc.DrawRectangle(BoxBrush, IndexPen, box);
                foreach (var plot in plots)
                    plot.DrawSpecimenComponent(dc);
            }

            if (ShowTimestamp)
            {
                var text = new FormattedText(CurrentValidityTime.ToString("ddd dd-MMM HH:mm", CultureInfo.InvariantCulture),
                    CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), FontSize, Brushes.Black,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip);
                // Keeps the timestamp inside the right edge, at most 2 px right of the line and 1
                // px above the bottom.
                var origin = new Point(Math.Min(XPos + 2, Math.Max(0, size.Width - text.Width)), size.Height - text.Height - 1);
                dc.DrawRectangle(BoxBrush, null, new Rect(origin, new Size(text.Width, text.Height)));
                dc.DrawText(text, origin);
            }
        }

        // Lets each plot lay out its values from the left edge down; returns the box around them.
        private Rect PlaceSpecimens(List<IPlot> plots, double left, DrawingContext dc)
        {
            double top = 2, width = 0;
            foreach (var plot in plots)
            {
                // The rectangle height is the line height times the plot's specimen count, with at
                // least one line. The plot may change the rectangle through ref.
                var rect = new Rect(left + 2, top, SpecimenWidth, LineHeight * Math.Max(1, plot.GetSpecimenElementCount()));
                plot.RenderSpecimen(ref rect, MarkerWidth, SpecimenWidth, CurrentValidityTime, XPos, Brushes.Black, dc, FontSize);
                width = Math.Max(width, rect.Width);
                top += rect.Height;
            }
            // For example, two plots with counts 1 and 3 give tops of 2 and 18, an end of 66 and a
            // box 68 high. Its width is the widest returned rectangle plus 4.
            return new Rect(left, 0, width + 4, top + 2);
        }
    }
}
