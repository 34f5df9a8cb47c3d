using System;
using System.Windows;
using System.Windows.Media;
using EcChartDefinition.Resources;

namespace ChartViewer.Components.Plot
{
    /// <summary>
    /// A plot of coloured segments, one per value, across the band.
    /// </summary>
    public class BaseSwatchPlotCtrl : BasePlotCtrl
    {
        protected FormattedText _labelText;
        protected Rect _rectBar;
        protected Point _textPoint;

        public Brush LineBrush { get; set; } = Brushes.Black;
        public double LineThickness { get; set; } = 1.0;
        public Pen LinePen { get; set; } = new Pen(Brushes.Black, 1.0);
        public double SegmentHeight { get; set; } = 20;
        public long SegmentWidthSeconds { get; set; } = 3600;
        public ValidityTimePointType ValidityTimePoint { get; set; }

        /// <summary>
        /// Draws the specimen laid out by RenderSpecimen: a bar in the brush, then the label.
        /// </summary>
        protected void DrawSpecimenComponent(DrawingContext dc, Brush fillBrush)
        {
            dc.DrawRectangle(fillBrush, LinePen, _rectBar);
            if (_labelText != null)
                dc.DrawText(_labelText, _textPoint);
        }

        public static double LimitValue(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
