/*
 * Describes one rendered x position on a plot: its screen x and time, and the values at that point
 * with their screen y positions. A point holds either a single value or several, with the minimum,
 * maximum, mean and percentiles between them, along with the render elements behind it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Components.CommonTimeAxis;

namespace ChartViewer.Components.Plot
{
    public interface IXPosElement
    {
        double RenderXPos { get; }
        DateTime RenderTime { get; }
        /// <summary>
        /// ValidForDisplay and IsNullValue are separate flags for whether the point should be drawn
        /// and whether it holds a null value.
        /// </summary>
        bool ValidForDisplay { get; }
        

        double SingleVal { get; }
        double MinVal { get; }
        double MaxVal { get; }
        double MeanVal { get; }

        /// <summary>
        /// The percentile is passed as an int, and GetPercentileYPos below gives the screen
        /// position of the same percentile.
        /// </summary>
        double GetPercentileVal(int percentile);

        double SingleYPos { get; }
        double MinYPos { get; }
        double MaxYPos { get; }
        double MeanYPos { get; }

        double GetPercentileYPos(int percentile);

        bool IsMultiVal { get; }
        bool IsNullValue { get; }
        List<PlotRenderElement> AllElements { get; }
    }
}
