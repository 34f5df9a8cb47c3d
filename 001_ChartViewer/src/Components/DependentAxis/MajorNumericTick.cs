/*
 * Major axis tick that rebuilds its own evenly spaced, formatted minor ticks over the span it
 * covers.
 */
using System.Collections.Generic;

namespace ChartViewer.Components.DependentAxis;

public class MajorNumericTick : BaseNumericTick
{
    public double Extent { get; set; }
    public List<MinorNumericTick> MinorTicks { get; } = new List<MinorNumericTick>();

    public void GenerateMinorTicks(double scaleMaximum, double currentMinorTickInterval, string minorTickFormat)
    {
        MinorTicks.Clear();
        // A zero interval would never advance the loop, so no minor ticks are made.
        if (currentMinorTickInterval.Equals(0.0d))
        {
            return;
        }
        // Starts one interval past Value, stopping before Extent or scaleMaximum: Value 10, Extent
        // 5, interval 2 gives 12 and 14.
        for (var minorByInterval = currentMinorTickInterval;
             minorByInterval < Extent && Value + minorByInterval < scaleMaximum;
             minorByInterval += currentMinorTickInterval)
        {
            var newMinorTick = new MinorNumericTick()
            {
                Value = Value + minorByInterval
            };
            newMinorTick.FormatLabel(minorTickFormat);
            MinorTicks.Add(newMinorTick);
        }
    }
}
