/*
 * Holds one minor tick's time, its pixel offset from the day's XStart, its label text and its
 * label size.
 */
using System;
using System.Windows;

namespace ChartViewer.Components.CommonTimeAxis
{
    public class TimeHourTick
    {
        public DateTime DateTime { get; set; }
        public double InternalOffset { get; set; }
        public string? RenderedLabel { get; set; }
        public Size RenderedLabelSize { get; set; }
    }
}
