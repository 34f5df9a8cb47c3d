/*
 * Holds one plotted point: its source time and value, its computed screen position, and whether it
 * is currently drawn.
 */
using System;

namespace ChartViewer.Components.Plot
{
    public class PlotRenderElement
    {
        public DateTime DisplayTime { get; set; }
        public double DisplayValue { get; set; }
        public double RenderXPos { get; set; }
        public double RenderYPos { get; set; }

        public bool ValidForDisplay { get; set; } = true;
    }
}
