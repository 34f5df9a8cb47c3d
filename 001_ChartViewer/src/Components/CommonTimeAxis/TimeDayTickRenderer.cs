/*
 * Draws one pre-rendered TimeDayTick into a DrawingContext: a bracket from XStart to XEnd, the
 * date label centred under it, and each minor tick as a short line with its label below. Vertical
 * positions are fixed constants measured down from the top, and the axis visual supplies the DPI
 * scale for the text. It reads RenderedLabel and MinorTicks, so TimeDayTick.PreRender must have
 * run first.
 */
using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace ChartViewer.Components.CommonTimeAxis
{
    public static class TimeDayTickRenderer
    {
        /// <summary>
        /// The minor tick marks span y 0 to 4 with labels at 6, sharing the top band with the day
        /// bracket, which spans y 0 to 20 with its label at 23.
        /// </summary>
        private const double MinorTickTop = 0;
        private const double MinorTickHeight = 4;
        private const double MinorTickTextGap = 2;
        private const double TopDayTickY = 0;
        private const double MidDayTickY = 14;
        private const double LowerDayTickY = 20;
        private const double BracketInset = 6;

        public static void Render(DrawingContext dc, CommonXTimeAxis axis, TimeDayTick tick)
        {
            // Draw the day tick
            var pen = new Pen(Brushes.Black, 1);
            var typeface = new Typeface(
                new FontFamily("Arial"),
                FontStyles.Normal,
                FontWeights.Normal,
                FontStretches.Normal);

            // Rendering Day Tick : 
            //
            /*
             * Tick Rendering for Day [1-4]: 
             * 
             * T---------T---------T---------T
             * |                             |
             * |X       31-12-2011       X  X|
             * | \                     /     |    
             *  \LD0-----------------LD1    / 
             */

            Point pStart = new Point(tick.XStart, TopDayTickY);
            // The bracket path runs down at XStart to y 14, slants in 6 px to y 20, crosses, then
            // mirrors back up. For XStart 0 and XEnd 240: (0,0), (0,14), (6,20), (234,20),
            // (240,14), (240,0).
            Point pLStart = new Point(tick.XStart, MidDayTickY);
            Point pLine0 = new Point(tick.XStart + BracketInset, LowerDayTickY);
            Point pLine1 = new Point(tick.XEnd - BracketInset, LowerDayTickY);
            Point pLEnd = new Point(tick.XEnd, MidDayTickY);
            Point pEnd = new Point(tick.XEnd, TopDayTickY);

            dc.DrawLine(pen, pStart, pLStart);
            dc.DrawLine(pen, pLStart, pLine0);
            dc.DrawLine(pen, pLine0, pLine1);
            dc.DrawLine(pen, pLine1, pLEnd);
            dc.DrawLine(pen, pLEnd, pEnd);

            var text = new FormattedText(
                tick.RenderedLabel!,
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                typeface,
                10,
                Brushes.Black, VisualTreeHelper.GetDpi(axis).PixelsPerDip);


            // Centres the label on the span: XStart 0, XEnd 240 and a 50 px wide text give x = 120
            // - 25 = 95.
            double x = ((tick.XEnd - tick.XStart) / 2) + tick.XStart;
            x -= text.Width / 2;

            var textLocation = new Point(x, TopDayTickY + 23);

            dc.DrawText(text, textLocation);

            // Draw the minors
            foreach (var minorTick in tick.MinorTicks)
            {
                // InternalOffset is relative to the day's XStart, so it is added here.
                x = tick.XStart + minorTick.InternalOffset;

                pStart = new Point(x, MinorTickTop);
                pLStart = new Point(x, MinorTickTop + MinorTickHeight);
                // Centred with the shared "23:00" width from PreRender, not this label's own
                // width.
                textLocation = new Point(x - (minorTick.RenderedLabelSize.Width / 2), MinorTickTop + MinorTickHeight + MinorTickTextGap);

                dc.DrawLine(pen, pStart, pLStart);

                text = new FormattedText(
                    minorTick.RenderedLabel!,
                    CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    typeface,
                    10,
                    Brushes.Black, VisualTreeHelper.GetDpi(axis).PixelsPerDip);

                dc.DrawText(text, textLocation);
            }
        }
    }
}
