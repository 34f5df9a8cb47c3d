using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ChartViewer.Components.CommonTimeAxis
{
    /// <summary>
    /// Details of a major tickmark, represented by a rectangular band with a label centred in the band.  
    /// The lower corners are indented in order to give the impression of 3d.  This is a bit of a kludge.
    ///  
    /// The major tickmark may sometimes closed, and other times open at the ends.  This is a response to the 
    /// observation that a stub tickmark, rendered for a partial year or month at the end of the timeline, 
    /// looks like a separate, complete tickmark.  
    /// </summary>
    public class MajorTimeTick
    {
        private const double YTop = 2;
        private const double YTextGap = 2;
        private const double YMinorLineLength = 3;

        private const double YMajorBandHeight = 20;
        private const double XMajorBandIndent = 6;

        // Distance between bottom of major tick band and top of tickmark label text within band.  The TL corner of major band is at 0,0, and the text baseline is about 9 pixels below the bottom of the text.  
        private const double YMajorLabelTop = YMajorBandHeight + YTextGap + 7;

        public MajorTimeTickType TickType { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string RenderedLabel { get; set; }
        public Size RenderedLabelSize { get; set; }

        public double LayoutStartX { get; set; }

        public double LayoutEndX { get; set; }

        public double LayoutWidth { get { return LayoutEndX - LayoutStartX; } }

        public TimeSpan TickDuration { get { return EndDate.Subtract(StartDate); } }

        public List<MinorTimeTick> MinorTicks
        {
            get { return _minorTicks; }
        }

        readonly List<MinorTimeTick> _minorTicks = new List<MinorTimeTick>();

        /// <summary>
        /// If true, a capping tick at the left/time = 0, right/end of tickmark band is 
        /// also show to indicate the beginning of the major tickmark. 
        /// </summary>
        private bool IncludesStartOfPeriod { get; set; }

        /// <summary>
        /// If true, a capping tick at the right/end, left/end of tickmark band is 
        /// also show to indicate the end of the major tickmark. 
        /// </summary>
        private bool IncludesEndOfPeriod { get; set; }
        
        internal void BuildMinorTicks(LabelledDateTrack labelledDateTrack)
        {
            CheckStartAndEndInclusions();

            _minorTicks.Clear();
            if (TickType == MajorTimeTickType.Year)
                BuildMonthMinors(labelledDateTrack); 
            else if (TickType == MajorTimeTickType.Month)
                BuildDayMinors(labelledDateTrack);
            else if (TickType == MajorTimeTickType.Day)
                BuildHourMinors(labelledDateTrack);
        }

        /// <summary>
        /// Determines what spacing of months should be rendered within this year slot. 
        /// </summary>
        /// <param name="maximumSlots">The maximum slots.</param>
        /// <returns></returns>
        private List<DateTime> GetMonthDates(double maximumSlots)
        {
            var monthDates = new List<DateTime>();
            int monthsPerInterval;
            if (maximumSlots >= 12)
                monthsPerInterval = 1;
            else if (maximumSlots >= 6)
                monthsPerInterval = 2;
            else if (maximumSlots >= 4)
                monthsPerInterval = 3;
            else if (maximumSlots >= 3)
                monthsPerInterval = 4;
            else 
                return new List<DateTime>();

            for (int i = monthsPerInterval; i <= 12; i += monthsPerInterval)
            {
                var date = new DateTime(StartDate.Year, i, 1);
                if (date <= StartDate || date >= EndDate)
                    continue;
                monthDates.Add(date);
            }

            return monthDates;
        }

        private void BuildMonthMinors(LabelledDateTrack labelledDateTrack)
        {
            var trackWidth = LayoutEndX - LayoutStartX;
            var maximumSlots = trackWidth / labelledDateTrack.TypicalMonLabelWidth;

            // The more we zoom out beyond a year, the fewer months should be reflected, therefore
            // the more labels can safely fit within a month slot.  
            // This adjustment doesn't work for zoom extremes, but we don't need it there.  
            double yearsWidth = 365d / EndDate.Subtract(StartDate).TotalDays;
            maximumSlots *= yearsWidth; 

            var monthDates = GetMonthDates(maximumSlots);
            foreach (var date in monthDates)
            {
                var tick = new MinorTimeTick
                    {
                        DateValue = date,
                        Label = date.ToString("MMM"), 
                        LabelSize = new Size(labelledDateTrack.TypicalMonLabelWidth, labelledDateTrack.TypicalLabelHeight), 
                        LayoutOffsetX = labelledDateTrack.DateToTrackOffset(date, StartDate, EndDate, trackWidth)
                    };
                _minorTicks.Add(tick);
            }
        }

        /// <summary>
        /// Determines what days of the month should be rendered within this month slot. 
        /// </summary>
        /// <param name="maximumSlots">The maximum slots.</param>
        /// <returns></returns>
        private List<DateTime> GetDayDates(double maximumSlots)
        {
            var dayDates = new List<DateTime>();
            // Not worrying about ticks per week for the monyents - if we ever care about ticks per week, we'd overload 
            // labelledDateTrack.TypicalDayLabelWidth to contain weeks instead of days, maybe with another property extension, and widen it. 
            double numDays = DateTime.DaysInMonth(StartDate.Year, StartDate.Month);

            int daysPerInterval, startDay;
            if (maximumSlots >= numDays)
            {
                daysPerInterval = 1;
                startDay = 2;
            }
            else if (maximumSlots >= numDays/2)
            {
                daysPerInterval = 2;
                startDay = 3;
            }
            else if (maximumSlots >= numDays / 7)
            {
                daysPerInterval = 7;
                startDay = 7;
            }
            else if (maximumSlots >= numDays / 15)
            {
                // every second seven days
                daysPerInterval = 14;
                startDay = 7;
            }
            else
                return new List<DateTime>();

            for (int i = startDay; i <= numDays; i += daysPerInterval)
            {
                var date = new DateTime(StartDate.Year, StartDate.Month, i); 
                if (date <= StartDate || date >= EndDate)
                    continue;
                dayDates.Add(date);
            }

            return dayDates;
        }

        private void BuildDayMinors(LabelledDateTrack labelledDateTrack)
        {
            var trackWidth = LayoutEndX - LayoutStartX;
            var maximumSlots = trackWidth / labelledDateTrack.TypicalDayLabelWidth;

            // The more we zoom out beyond a month, the fewer days should be reflected, therefore
            // the more labels can safely fit within a day slot.  
            // This adjustment doesn't work for zoom extremes, but we don't need it there.  
            double monthsWidth = DateTime.DaysInMonth(StartDate.Year, StartDate.Month) / EndDate.Subtract(StartDate).TotalDays;
            maximumSlots *= monthsWidth; 

            var Datess = GetDayDates(maximumSlots);
            foreach (var date in Datess)
            {
                var tick = new MinorTimeTick
                    {
                        DateValue = date,
                        Label = date.ToString("dd"), 
                        LabelSize = new Size(labelledDateTrack.TypicalMonLabelWidth, labelledDateTrack.TypicalLabelHeight), 
                        LayoutOffsetX = labelledDateTrack.DateToTrackOffset(date, StartDate, EndDate, trackWidth)
                    };
                _minorTicks.Add(tick);
            }
        }


        /// <summary>
        /// Determines what hours of day should be rendered within this day slot. 
        /// </summary>
        /// <param name="maximumSlots">The maximum slots.</param>
        /// <returns></returns>
        private List<DateTime> GetHourDates(double maximumSlots)
        {
            var hourDates = new List<DateTime>();
            int hoursPerInterval, startHour;
            if (maximumSlots >= 24)
            {
                hoursPerInterval = 1;
                startHour = 1;
            }
            else if (maximumSlots >= 12)
            {
                hoursPerInterval = 2;
                startHour = 2;
            }
            else if (maximumSlots >= 4)
            {
                hoursPerInterval = 6;
                startHour = 6;
            }
            else if (maximumSlots >= 3)
            {
                hoursPerInterval = 8;
                startHour = 8;
            }
            else if (maximumSlots >= 2)
            {
                hoursPerInterval = 12;
                startHour = 12;
            }
            else
                return hourDates;

            for (int i = startHour; i < 24; i += hoursPerInterval)
            {
                var date = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, i, 0, 0);
                if (date <= StartDate || date >= EndDate)
                    continue;
                hourDates.Add(date);
            }
            return hourDates;
        }
  
        private void BuildHourMinors(LabelledDateTrack labelledDateTrack)
        {
            var trackWidth = LayoutEndX - LayoutStartX;

            var hourSlotWidth = labelledDateTrack.TypicalYearLabelWidth;
            if (labelledDateTrack.DisplayTimeZone)
                hourSlotWidth *= 2;

            var maximumSlots = trackWidth / (hourSlotWidth+4);  // pessimistic to avoid collision
            
            // The more we zoom out beyond a month, the fewer days should be reflected, therefore
            // the more labels can safely fit within a day slot.  
            // This adjustment doesn't work for extremes, but we don't need it there.  
            double hoursWidth = 24/EndDate.Subtract(StartDate).TotalHours;
            maximumSlots *= hoursWidth; 

            var Timess = GetHourDates(maximumSlots);
            foreach (var dateTime in Timess)
            {
                var timeLabel = dateTime.ToString("HH:mm");

                if (!labelledDateTrack.DisplayUtc && labelledDateTrack.DisplayTimeZone)                
                    timeLabel += dateTime.IsDaylightSavingTime() ? " (NZDT)" : " (NZST)";
                
                var tick = new MinorTimeTick
                {
                    DateValue = dateTime,
                    Label = timeLabel, 
                    LabelSize = new Size(labelledDateTrack.TypicalMonLabelWidth, labelledDateTrack.TypicalLabelHeight), 
                    LayoutOffsetX = labelledDateTrack.DateToTrackOffset(dateTime, StartDate, EndDate, trackWidth)
                };
                _minorTicks.Add(tick);
            }            
        }

        private void CheckStartAndEndInclusions()
        {
            if (TickType == MajorTimeTickType.Year)
            {
                IncludesStartOfPeriod = StartDate.Month == 1 && StartDate.Day == 1;
                IncludesEndOfPeriod = EndDate.Month == 12 && EndDate.Day == 31;
            }
            else if (TickType == MajorTimeTickType.Month)
            {
                IncludesStartOfPeriod = StartDate.Day == 1 && StartDate.Hour == 0 & StartDate.Minute == 0;

                var ed = EndDate.AddMinutes(1);  // truncated a few seconds
                if (StartDate.Month != ed.Month)
                    IncludesEndOfPeriod = true;
                else
                    IncludesEndOfPeriod = false;
            }
            else if (TickType == MajorTimeTickType.Day)
            {
                IncludesStartOfPeriod = StartDate.Hour == 0 && StartDate.Minute == 0;
                IncludesEndOfPeriod = EndDate.Hour == 23 && EndDate.Minute == 59;
            }

            // Neither day included, then render both
            if (!IncludesStartOfPeriod && !IncludesEndOfPeriod)
            {
                IncludesStartOfPeriod = true;
                IncludesEndOfPeriod = true;
            }
        }

        

        public void Render(DrawingContext dc, LabelledDateTrack labelledDateTrack)
        {
            bool left = false;
            bool right = false;

            if (IncludesStartOfPeriod && IncludesEndOfPeriod)
                RenderConventionalMajorTick(dc, labelledDateTrack);
            else if (!IncludesStartOfPeriod && IncludesEndOfPeriod)
            {
                RenderOpenStartMajorTick(dc, labelledDateTrack);
                left = true;
            }
            else if (IncludesStartOfPeriod && !IncludesEndOfPeriod)
            {
                RenderOpenEndMajorTick(dc, labelledDateTrack);
                right = true; 
            }
            
            // Render the major tickmark label. 
            var formattedText = new FormattedText(RenderedLabel,
                                    labelledDateTrack.LabelCultureInfo,
                                    FlowDirection.LeftToRight,
                                    labelledDateTrack.LabelTypeface,
                                    labelledDateTrack.LabelFontSize,
                                    labelledDateTrack.LabelBrush,
                                    VisualTreeHelper.GetDpi(labelledDateTrack).PixelsPerDip);

            var centreX = (LayoutEndX - LayoutStartX) / 2 + LayoutStartX;
            var textWidth = formattedText.Width;
            centreX -= textWidth / 2;   // Distance to top-left corner of chart

            // If we are very zoomed, the right end could be overlapped.
            if (left && centreX + textWidth + 3 > LayoutEndX)
            {
                var overflow = centreX + textWidth + 3 - LayoutEndX;
                centreX -= overflow;
            }
            
            // Almost as unwell as if left
            if (right && centreX < LayoutStartX + 3)
            {
                var overflow = LayoutStartX - centreX + 3;
                centreX += overflow;
            }

            var xticText = new Point(centreX, YMajorLabelTop);
            dc.DrawText(formattedText, xticText);

            RenderMinors(dc, labelledDateTrack);
        }

        

        private void RenderConventionalMajorTick(DrawingContext dc, LabelledDateTrack labelledDateTrack)
         {
            // Draw the major tickmark band.
            var c1 = new Point(LayoutStartX, YTop);
            var c2 = new Point(LayoutStartX, YMajorBandHeight);
            var c3 = new Point(LayoutStartX + XMajorBandIndent, YMajorBandHeight + XMajorBandIndent);
            var c4 = new Point(LayoutEndX - XMajorBandIndent, YMajorBandHeight + XMajorBandIndent);
            var c5 = new Point(LayoutEndX, YMajorBandHeight);
            var c6 = new Point(LayoutEndX, YTop);

            var pen = new Pen(labelledDateTrack.LineBrush, 1);
            dc.DrawLine(pen, c1, c2);
            dc.DrawLine(pen, c2, c3);
            dc.DrawLine(pen, c3, c4);
            dc.DrawLine(pen, c4, c5);
            dc.DrawLine(pen, c5, c6);
        }


        private void RenderOpenStartMajorTick(DrawingContext dc, LabelledDateTrack labelledDateTrack)
        {
            var c3 = new Point(LayoutStartX, YMajorBandHeight + XMajorBandIndent);
            var c4 = new Point(LayoutEndX - XMajorBandIndent, YMajorBandHeight + XMajorBandIndent);
            var c5 = new Point(LayoutEndX, YMajorBandHeight);
            var c6 = new Point(LayoutEndX, YTop);
             
            var pen = new Pen(labelledDateTrack.LineBrush, 1);
            dc.DrawLine(pen, c3, c4);
            dc.DrawLine(pen, c4, c5);
            dc.DrawLine(pen, c5, c6);
        }

        private void RenderOpenEndMajorTick(DrawingContext dc, LabelledDateTrack labelledDateTrack)
        {
            var c1 = new Point(LayoutStartX, YTop);
            var c2 = new Point(LayoutStartX, YMajorBandHeight);
            var c3 = new Point(LayoutStartX + XMajorBandIndent, YMajorBandHeight + XMajorBandIndent);
            var c6 = new Point(LayoutEndX, YMajorBandHeight + XMajorBandIndent);   // Actually, we don't care about this, but it defineds the width of the vertical subtick.  
            
            var pen = new Pen(labelledDateTrack.LineBrush, 1);
            dc.DrawLine(pen, c1, c2);
            dc.DrawLine(pen, c2, c3);
            dc.DrawLine(pen, c3, c6);
        }

        private void RenderMinors(DrawingContext dc, LabelledDateTrack labelledDateTrack)
        {
            foreach (var tick in _minorTicks)
            {
                var start = new Point(LayoutStartX + tick.LayoutOffsetX, YTop);
                var end = new Point(LayoutStartX + tick.LayoutOffsetX, YTop + YMinorLineLength);

                var formattedText = new FormattedText(tick.Label,
                    labelledDateTrack.LabelCultureInfo, 
                    FlowDirection.LeftToRight,
                    labelledDateTrack.LabelTypeface,
                    labelledDateTrack.LabelFontSize, 
                    labelledDateTrack.LabelBrush,
                    VisualTreeHelper.GetDpi(labelledDateTrack).PixelsPerDip);

                var xticText = new Point(LayoutStartX + tick.LayoutOffsetX - formattedText.Width / 2, YTop + YTextGap + YMinorLineLength);

                var pen = new Pen(labelledDateTrack.LineBrush, 1);
                dc.DrawLine(pen, start, end);
                dc.DrawText(formattedText, xticText);
            }
        }
    }

    /// <summary>
    /// A minor tickmark with tick and formatted label.  
    /// </summary>
    public class MinorTimeTick
    {
        public DateTime DateValue { get; set; }
        public double LayoutOffsetX { get; set; }
        
        public Size LabelSize { get; set; }
        public String Label { get; set; }
    }
}
