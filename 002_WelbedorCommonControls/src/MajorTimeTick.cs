/*
 * Lays out and draws one major period (a year, month or day) on a date track, together with its
 * labelled minor ticks. The caller sets TickType, StartDate, EndDate, the layout X range and
 * RenderedLabel. It then calls BuildMinorTicks before Render, because that call sets the start/end
 * inclusion flags and fills the minor list that Render draws. Minor density comes from how many
 * typical-width labels would fit across a full period at this tick's scale. Render picks a closed
 * or open-ended bracket shape, centres the major label under it and draws each minor tick with its
 * label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Welbedor.CommonControls
{
  public class MajorTimeTick
  {
    /// <summary>
    /// Y values are in pixels from the top of the track; the bracket's low line is drawn at a
    /// literal Y of 26.
    /// </summary>
    private const double YTop = 2.0;						//  Level of ticks and of outside lines
    private const double YTextGap = 2.0;					//	Gap between text and minors
    private const double YMinorLineLength = 3.0;
    private const double YMajorBandHeight = 20.0;			// Height of the box.
    private const double XMajorBandIndent = 6.0;			// Indent of open-end lines
    private const double YMajorLabelTop = 29.0;

    private static TimeZone tz = TimeZone.CurrentTimeZone;

    public MajorTimeTickType TickType { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string RenderedLabel { get; set; }
    public Size RenderedLabelSize { get; set; }
    private List<MinorTimeTick> _minorTicks = new List<MinorTimeTick>();
    public List<MinorTimeTick> MinorTicks
    {
      get { return _minorTicks; }
    }
    /// <summary>
    /// LayoutStartX and LayoutEndX are absolute track X positions; minor offsets are relative to
    /// LayoutStartX.
    /// </summary>
    public double LayoutStartX { get; set; }
    public double LayoutEndX { get; set; }
    public double LayoutWidth
    {
      get { return LayoutEndX - LayoutStartX; }
    }
    public TimeSpan TickDuration { get { return EndDate.Subtract(StartDate); } }
    private bool IncludesStartOfPeriod { get; set; }
    private bool IncludesEndOfPeriod { get; set; }

    /// <summary>
    /// Recomputes the inclusion flags and replaces all minors, so calling it again after a date or
    /// layout change is safe. TickTypes other than Year, Month and Day get no minors.
    /// </summary>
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
    /// maximumSlots is how many month labels fit in a whole year. Seven slots gives a step of 2 and
    /// candidates Feb, Apr, ..., Dec, and fewer than 3 slots gives none. Candidates are built in
    /// StartDate's year only and are kept only when strictly inside the tick, so the tick's own
    /// start date is never a minor.
    /// </summary>
    private List<DateTime> GetMonthDates(double maximumSlots)
    {
      var labelDates = new List<DateTime>();
      int monthInterval = 0;
      if (maximumSlots >= 12)
        monthInterval = 1;
      else if (maximumSlots >= 6)
        monthInterval = 2;
      else if (maximumSlots >= 4)
        monthInterval = 3;
      else if (maximumSlots >= 3)
        monthInterval = 4;
      else
        //Nothing fits
        return new List<DateTime>();

      for (int monthIndex = monthInterval; monthIndex <= 12; monthIndex += monthInterval)
      {
        var tickCandidate = new DateTime(StartDate.Year, monthIndex, 1);
        if (tickCandidate > StartDate && tickCandidate < EndDate)
          labelDates.Add(tickCandidate);
      }
      return labelDates;
    }


    private void BuildMonthMinors(LabelledDateTrack labelledDateTrack)
    {
      double layoutWidth = LayoutEndX - LayoutStartX;

      // The label count that fits in this tick's width is scaled up to a whole year. For example,
      // a width of 600 and a label width of 30 give 20 labels; over a 182.5-day tick the ratio is
      // 2, so 40 slots are passed on and every month is used.
      var maximumLabels = layoutWidth / labelledDateTrack.TypicalMonLabelWidth;
      var ratio = 365.0 / (EndDate.Subtract(StartDate).TotalDays);
      maximumLabels = maximumLabels * ratio;

      var labels = GetMonthDates(maximumLabels);
      foreach (var label in labels)
      {
        var minorTick = new MinorTimeTick
          {
            DateValue = label,
            Label = label.ToString("MMM"),
            LabelSize =
              new Size(labelledDateTrack.TypicalMonLabelWidth,
                       labelledDateTrack.TypicalLabelHeight),
            LayoutOffsetX = labelledDateTrack.DateToTrackOffset(label,
                                                                StartDate, EndDate,
                                                                layoutWidth)
          };
        _minorTicks.Add(minorTick);
      }
    }

    /// <summary>
    /// daysInterval is the first day and actualDaysInterval is the step. For a 31-day month, 20
    /// slots give start 3 and step 2 (3, 5, ..., 31), 5 slots give 7, 14, 21, 28, and 3 slots give
    /// 7 and 21. Day 1 is never produced, and candidates must fall strictly inside the tick.
    /// </summary>
    private List<DateTime> GetDayDates(double maximumSlots)
    {
      var labelDates = new List<DateTime>();
      double daysInMonth = DateTime.DaysInMonth(StartDate.Year, StartDate.Month);

      var daysInterval = 0;
      int actualDaysInterval = 0;
      if (maximumSlots >= daysInMonth)
      {
        daysInterval = 2;
        actualDaysInterval = 1;
      }
      else if (maximumSlots >= daysInMonth / 2)
      {
        daysInterval = 3;
        actualDaysInterval = 2;
      }
      else if (maximumSlots >= daysInMonth / 7)
      {
        daysInterval = 7;
        actualDaysInterval = 7;
      }
      else if (maximumSlots >= daysInMonth / 15)
      {
        daysInterval = 7;
        actualDaysInterval = 14;
      }
      else
      {
        //Nothing fits
        return new List<DateTime>();
      }
      // The bound of daysInMonth keeps every constructed DateTime valid for StartDate's month.
      for (int dayIndex = daysInterval; dayIndex <= daysInMonth; dayIndex += actualDaysInterval)
      {
        var tickCandidate = new DateTime(StartDate.Year, StartDate.Month, dayIndex);
        if (tickCandidate > StartDate && tickCandidate < EndDate)
          labelDates.Add(tickCandidate);
      }
      return labelDates;
    }

    // Build all the minor ticks for the days view.
    // - figure out end of month day count
    // - figure out how many ticks will fit on the page.
    // - Days = 1/2/7/14
    // - then we do some basic layout like the month ticks.

    private void BuildDayMinors(LabelledDateTrack labelledDateTrack)
    {
      double layoutWidth = LayoutEndX - LayoutStartX;
      var maximumLabels = layoutWidth / labelledDateTrack.TypicalDayLabelWidth;

      var daysInMonth = DateTime.DaysInMonth(StartDate.Year, StartDate.Month);
      // If the number of labels is going to be bigger than the number of days, 
      // then it will be a squish, so adjust accordingly.
      double ratio = daysInMonth / (EndDate.Subtract(StartDate).TotalDays);
      // After scaling, maximumLabels is the number of day labels that would fit across StartDate's
      // whole month at this tick's pixel scale.
      maximumLabels = maximumLabels * ratio;

      // We now have our definitive label dates
      var labels = GetDayDates(maximumLabels);
      foreach (var label in labels)
      {
        var minorTick = new MinorTimeTick
          {
            DateValue = label,
            Label = label.ToString("dd"),
            LabelSize =
              new Size(labelledDateTrack.TypicalMonLabelWidth,
                       labelledDateTrack.TypicalLabelHeight),
            LayoutOffsetX = labelledDateTrack.DateToTrackOffset(label,
                                                                StartDate, EndDate,
                                                                layoutWidth)
          };
        _minorTicks.Add(minorTick);
      }
    }

    /// <summary>
    /// The start hour equals the step in every branch. For example, 5 slots give step 6 and hours
    /// 6, 12 and 18. Hour 0 is never produced, and fewer than 2 slots yields an empty list.
    /// </summary>
    private List<DateTime> GetHourDates(double maximumSlots)
    {
      var labelDates = new List<DateTime>();
      var hoursInterval = 1;
      var actualInterval = 1;

      // Values 1, 2, 6, 8, and 12 are possible. Increment to suit.
      if (maximumSlots >= 24)
      {
        hoursInterval = 1;
        actualInterval = 1;
      }
      else if (maximumSlots >= 12)
      {
        hoursInterval = 2;
        actualInterval = 2;
      }
      else if (maximumSlots >= 4)
      {
        hoursInterval = 6;
        actualInterval = 6;
      }
      else if (maximumSlots >= 3)
      {
        hoursInterval = 8;
        actualInterval = 8;
      }
      else if (maximumSlots >= 2)
      {
        hoursInterval = 12;
        actualInterval = 12;
      }
      else
      {
        return labelDates;
      }

      //Start at the lowest point above StartDate
      for (int hourIndex = actualInterval; hourIndex < 24; hourIndex += hoursInterval)
      {
        var tickCandidate = new DateTime(StartDate.Year,
                                         StartDate.Month, StartDate.Day,
                                         hourIndex, 0, 0);
        if (tickCandidate > StartDate && tickCandidate < EndDate)
          labelDates.Add(tickCandidate);
      }
      return labelDates;
    }

    // Build all the minor ticks for the hours view.
    // - Available width / typical hour width = minor ticks
    // - Work out what interval must exist to make that many slots.
    // - then we do some basic layout like the month ticks.

    private void BuildHourMinors(LabelledDateTrack labelledDateTrack)
    {
      double layoutWidth = LayoutEndX - LayoutStartX;
      // Hour labels are sized by the track's typical year label width, doubled when a time-zone
      // suffix is appended.
      var typicalWidth = labelledDateTrack.TypicalYearLabelWidth;
      // If we're doing time zone stuff, we'll throw a few bits at the end,
      // so I've just doubled the typical width to account for that.
      if (labelledDateTrack.DisplayTimeZone)
        typicalWidth *= 2;

      // 4 is a fudge factor for padding around the elements, but I 
      //think it will add a little to the the flow of the 
      // transition between major ticks, as well as account for the 
      //time zone padding
      var maximumLabels = layoutWidth / (typicalWidth + 4);

      // Squish the labels if necessary, as we don't want labels bang on the endpoints.
      var ratio = 24 / (EndDate.Subtract(StartDate).TotalHours);
      // Scaled to a full day. For example, a width of 300 and a typical width of 30 give 300/34 ≈
      // 8.8; over a 12-hour tick this doubles to about 17.6, so the step is 2.
      maximumLabels *= ratio;

      //We now have our definitive label dates
      var labels = GetHourDates(maximumLabels);
      foreach (var label in labels)
      {
        var labelString = label.ToString("HH:mm");


        // Adjust for NZ only target
        if (labelledDateTrack.ShowLocalTimes && labelledDateTrack.DisplayTimeZone)
        {
          // The suffix is chosen by DateTime.IsDaylightSavingTime, which judges the label against
          // the machine's local time zone.
          if (label.IsDaylightSavingTime())
            labelString += " (NZDT)";
          else
            labelString += " (NZST)";
        }


        var minorTick = new MinorTimeTick
          {
            DateValue = label,
            Label = labelString,
            LabelSize =
              new Size(labelledDateTrack.TypicalMonLabelWidth,
                       labelledDateTrack.TypicalLabelHeight),
            LayoutOffsetX = labelledDateTrack.DateToTrackOffset(label,
                                                                StartDate, EndDate,
                                                                layoutWidth)
          };
        _minorTicks.Add(minorTick);
      }
    }


    /// <summary>
    /// Sets whether the tick begins and ends on its period's boundaries, which decides the bracket
    /// shape Render draws.
    /// </summary>
    private void CheckStartAndEndInclusions()
    {
      // Handle the case of the year.
      if (TickType == MajorTimeTickType.Year)
      {
        IncludesStartOfPeriod = StartDate.Month == 1
                                && StartDate.Day == 1;
        IncludesEndOfPeriod = EndDate.Month == 12
                              && EndDate.Day == 31;
      }
      else if (TickType == MajorTimeTickType.Month)
      {
        // Left hand size, checks whether we have a left endpoint at the start of a month.
        IncludesStartOfPeriod = StartDate.Day == 1 && StartDate.Hour == 0
                                && StartDate.Minute == 0;
        // The end counts as included when one minute past EndDate lands in a different month than
        // StartDate. For example, an end of 31 Jan 23:59 becomes 1 Feb 00:00.
        var nextMinute = EndDate.AddMinutes(1);
        if (StartDate.Month != nextMinute.Month)
          IncludesEndOfPeriod = true;
        else
          IncludesEndOfPeriod = false;
      }
      else if (TickType == MajorTimeTickType.Day)
      {
        IncludesStartOfPeriod = StartDate.Hour == 0 && StartDate.Minute == 0;
        IncludesEndOfPeriod = EndDate.Hour == 23 && EndDate.Minute == 59;
      }

      // This is something of a kludge, but it does account for when the date range comes 
      // in at a month or day level, but not at both at the same time.
      if (!IncludesStartOfPeriod && !IncludesEndOfPeriod)
      {
        // With both flags false, no bracket branch in Render would match, so this guarantees
        // Render always draws one of the three shapes.
        IncludesStartOfPeriod = true;
        IncludesEndOfPeriod = true;
      }
    }

    /// <summary>
    ///   Renders the major tick, and all the associated minor children, based
    ///   on information created in the layout phase, using the information
    ///   given in the label configuration that is passed in.
    /// </summary>
    /// <param name="dc">The DC to draw onto.</param>
    /// <param name="labelledDateTrack">The track to draw on.</param>
    public void Render(DrawingContext dc, LabelledDateTrack labelledDateTrack)
    {
      if (IncludesStartOfPeriod && IncludesEndOfPeriod)
        RenderConventionalMajorTick(dc, labelledDateTrack);
      else if (!IncludesStartOfPeriod && IncludesEndOfPeriod)
        RenderOpenStartMajorTick(dc, labelledDateTrack);
      else if (IncludesStartOfPeriod && !IncludesEndOfPeriod)
        RenderOpenEndMajorTick(dc, labelledDateTrack);

      // Move to the rendered text.
      var renderText = new FormattedText(RenderedLabel,
                                         labelledDateTrack.LabelCultureInfo,
                                         FlowDirection.LeftToRight,
                                         labelledDateTrack.LabelTypeface,
                                         labelledDateTrack.LabelFontSize,
                                         labelledDateTrack.LabelBrush);

      // The label is centred on the tick's midpoint. For a start of 100, an end of 300 and a
      // 40-pixel-wide label it is drawn from X 180, with its top at YMajorLabelTop.
      double centreDevice = ((LayoutEndX - LayoutStartX) / 2) + LayoutStartX;
      double textCentre = renderText.Width / 2;
      double centreHoriz = centreDevice - textCentre;

      var textBase = new Point(centreHoriz, YMajorLabelTop);
      dc.DrawText(renderText, textBase);

      // Minors are drawn last, after the bracket and the major label.
      RenderMinors(dc, labelledDateTrack);
    }


    /// <summary>
    /// Closed bracket: down from YTop at the start to the band height, diagonally in by the indent
    /// to Y 26, across, then diagonally out and up at the end.
    /// </summary>
    private void RenderConventionalMajorTick(DrawingContext dc
                                             , LabelledDateTrack labelledDateTrack)
    {
      // Top tic, start
      var startTopEnd = new Point(LayoutStartX, YTop);
      // Start, indent
      var startZip = new Point(LayoutStartX, YMajorBandHeight);
      var startLow = new Point(LayoutStartX + XMajorBandIndent, 26);
      // End, indent
      var endLow = new Point(LayoutEndX - XMajorBandIndent, 26);
      var endZip = new Point(LayoutEndX, YMajorBandHeight);
      // Bottom, end
      var endTopEnd = new Point(LayoutEndX, YTop);

      var renderPen = new Pen(labelledDateTrack.LineBrush, 1);
      dc.DrawLine(renderPen, startTopEnd, startZip);
      dc.DrawLine(renderPen, startZip, startLow);
      dc.DrawLine(renderPen, startLow, endLow);
      dc.DrawLine(renderPen, endLow, endZip);
      dc.DrawLine(renderPen, endZip, endTopEnd);
    }

    /// <summary>
    /// A bracket with no left vertical: the low line starts flush at LayoutStartX to show the
    /// period continuing before the visible range.
    /// </summary>
    private void RenderOpenStartMajorTick(DrawingContext dc
                                          , LabelledDateTrack labelledDateTrack)
    {
      // Top tic, start
      var startTopEnd = new Point(LayoutStartX, 26);
      // End, indent
      var endLow = new Point(LayoutEndX - XMajorBandIndent, 26);
      var endZip = new Point(LayoutEndX, YMajorBandHeight);
      // Bottom, end
      var endTopEnd = new Point(LayoutEndX, YTop);

      var renderPen = new Pen(labelledDateTrack.LineBrush, 1);
      dc.DrawLine(renderPen, startTopEnd, endLow);
      dc.DrawLine(renderPen, endLow, endZip);
      dc.DrawLine(renderPen, endZip, endTopEnd);
    }

    /// <summary>
    /// Mirror of the open-start shape: the low line runs flush to LayoutEndX with no right-hand
    /// rise.
    /// </summary>
    private void RenderOpenEndMajorTick(DrawingContext dc
                                        , LabelledDateTrack labelledDateTrack)
    {
      // Top tic, start
      var startTopEnd = new Point(LayoutStartX, YTop);
      // Start, indent
      var startZip = new Point(LayoutStartX, YMajorBandHeight);
      var startLow = new Point(LayoutStartX + XMajorBandIndent, 26);
      // Bottom, end
      var endLow = new Point(LayoutEndX, 26);

      var renderPen = new Pen(labelledDateTrack.LineBrush, 1);
      dc.DrawLine(renderPen, startTopEnd, startZip);
      dc.DrawLine(renderPen, startZip, startLow);
      dc.DrawLine(renderPen, startLow, endLow);
    }

    /// <summary>
    /// Each minor draws a short line from YTop down by YMinorLineLength, with its label centred on
    /// that X just below.
    /// </summary>
    private void RenderMinors(DrawingContext dc, LabelledDateTrack labelledDateTrack)
    {
      foreach (var minor in _minorTicks)
      {
        var minorLineStart = new Point(LayoutStartX + minor.LayoutOffsetX, YTop);
        var minorLineEnd = new Point(LayoutStartX + minor.LayoutOffsetX,
                                     YTop + YMinorLineLength);
        var labelRender = new FormattedText(minor.Label,
                                            labelledDateTrack.LabelCultureInfo,
                                            FlowDirection.LeftToRight,
                                            labelledDateTrack.LabelTypeface,
                                            labelledDateTrack.LabelFontSize,
                                            labelledDateTrack.LabelBrush);
        var labelBaseRender = new Point(LayoutStartX + minor.LayoutOffsetX -
                                        labelRender.Width / 2,
                                        YTop + 5);

        var renderPen = new Pen(labelledDateTrack.LineBrush,
                                1);
        dc.DrawLine(renderPen, minorLineStart, minorLineEnd);
        dc.DrawText(labelRender, labelBaseRender);
      }
    }
  }
}
