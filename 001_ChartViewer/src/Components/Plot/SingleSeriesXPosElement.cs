/*
 * Adapts one element to the x-position interface. Every statistic is that element's own value or
 * RenderYPos, so min, max, mean and any percentile are equal, and IsMultiVal is false.
 */
using System;
using System.Collections.Generic;

namespace ChartViewer.Components.Plot
{
    public class SingleSeriesXPosElement : IXPosElement
    {
        private readonly PlotRenderElement srcElement;

        public SingleSeriesXPosElement(PlotRenderElement element)
        {
            srcElement = element;
        }

        /// <summary>
        /// Builds a new one-item list on each call, so adding to it does not change the wrapper.
        /// </summary>
        public List<PlotRenderElement> AllElements => new List<PlotRenderElement>{srcElement};

        public bool IsNullValue => srcElement == null;

        public bool IsMultiVal => false;

        public double RenderXPos => srcElement.RenderXPos;

        /// <summary>
        /// RenderTime is the element's DisplayTime, the same key the multi-series grouping matches
        /// on.
        /// </summary>
        public DateTime RenderTime => srcElement.DisplayTime;

        public bool ValidForDisplay => srcElement.ValidForDisplay;

        public double SingleVal => srcElement.DisplayValue;

        public double MinVal => srcElement.DisplayValue;

        public double MaxVal => srcElement.DisplayValue;

        public double MeanVal => srcElement.DisplayValue;

        public double GetPercentileVal(int percentile)
        {
            return srcElement.DisplayValue;
        }

        public double SingleYPos => srcElement.RenderYPos;

        public double MinYPos => srcElement.RenderYPos;

        public double MaxYPos => srcElement.RenderYPos;

        public double MeanYPos => srcElement.RenderYPos;

        public double GetPercentileYPos(int percentile)
        {
            return srcElement.RenderYPos;
        }
    }
}
