/*
 * Models one day span on a time axis: its start and end times, its pixel extent, a date label and
 * the minor hour ticks inside it. PreRender measures the label and rebuilds MinorTicks for ticks
 * every MinorTickIntervalHrs hours after StartDate and before EndDate. Each minor tick gets an
 * offset relative to the span's XStart. XStart and XEnd are set elsewhere and read by
 * TimeDayTickRenderer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace ChartViewer.Components.CommonTimeAxis
{
    public class TimeDayTick
    {
        /// <summary>
        /// StartDate may fall mid-day; minor ticks are placed strictly after it and strictly before
        /// EndDate.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set;  }

        public double XStart { get; set; }
        public double XEnd { get; set; }
        public string? RenderedLabel { get; set; }

        public List<TimeHourTick> MinorTicks { get; } = new List<TimeHourTick>();

        public Size RenderedLabelSize { get; set; }

        /// <summary>
        /// Spacing of minor ticks in hours, set to 6 by the constructor; it must be positive or the
        /// loop in PreRender never ends.
        /// </summary>
        public double MinorTickIntervalHrs { get; set; }

        public TimeDayTick(DateTime start, DateTime end)
        {
            StartDate = start;
            EndDate = end;
            MinorTickIntervalHrs = 6;
        }

        /// <summary>
        /// Must run before rendering, because the renderer dereferences RenderedLabel with a
        /// null-forgiving operator.
        /// </summary>
        internal void PreRender(double widthOfOneHour)
        {
            var typeface = new Typeface(
                new FontFamily("Arial"),
                FontStyles.Normal,
                FontWeights.Normal,
                FontStretches.Normal);

            // ToString without a provider uses the current culture, so the month abbreviation
            // follows it.
            RenderedLabel = StartDate.ToString("dd-MMM-yy");

            FormattedText formattedText = new FormattedText(
                RenderedLabel,
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                typeface,
                10,
                Brushes.Black);

            RenderedLabelSize = new Size(formattedText.Width, formattedText.Height);

            // Clearing first lets PreRender run again without duplicating ticks.
            MinorTicks.Clear();

            // Use "23:00" as a "widest text" for minor ticks
            formattedText = new FormattedText(
                "23:00",
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                typeface,
                10,
                Brushes.Black);

            // Every minor tick shares this one size, so the renderer centres each label by the
            // same width.
            Size Size23Hours = new Size(formattedText.Width, formattedText.Height);

            double tickHour = MinorTickIntervalHrs;
            // Midnight of the start day; tickHour counts hours from here.
            DateTime zeroHour = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, 0, 0, 0);

            while (true)
            {
                DateTime tickTime = zeroHour.AddHours(tickHour);
                // Ticks at or before StartDate are skipped. With StartDate 03:30 and a 6-hour
                // interval, 06:00 is the first tick.
                if (tickTime <= StartDate)
                {
                    tickHour += MinorTickIntervalHrs;
                    continue;
                }
                // EndDate is exclusive, so a tick exactly at EndDate is not added.
                if (tickTime >= EndDate) break;

                // Offset of minor tick is in distance to the offset from left 
                // to day start minus the offset from the day start.
                double startOffset = StartDate.Hour * widthOfOneHour +
                    StartDate.Minute * (widthOfOneHour / 60.0);

                // Example with widthOfOneHour 10 and StartDate 03:30: startOffset = 30 + 5 = 35,
                // and the 06:00 tick sits at 60 - 35 = 25 px from XStart.
                double minorTickOffset = (tickHour * widthOfOneHour) - startOffset;

                // The hour part truncates tickHour and the minutes come from tickTime, so a
                // 1.5-hour step labels "1:30", then padded to "01:30".
                string tickLabel = ((int)tickHour).ToString() + ":" + tickTime.Minute.ToString("00");
                if (tickHour < 10.0) tickLabel = "0" + tickLabel;

                TimeHourTick timeHourTick = new TimeHourTick()
                {
                    DateTime = tickTime,
                    InternalOffset = minorTickOffset,
                    RenderedLabel = tickLabel,
                    RenderedLabelSize = Size23Hours
                };

                MinorTicks.Add(timeHourTick);

                tickHour += MinorTickIntervalHrs;
            }
        }
    }
}
