/*
 * Represents one instant shared by several series: it holds every element with that display time
 * and answers value and screen-y queries across them. Position, time and visibility come from the
 * first element added, while the value and y statistics cover all members. An empty group yields
 * NaN statistics and MinValue for its time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChartViewer.Components.Plot
{
    public class MultiSeriesXPosElement : IXPosElement
    {
        private readonly List<PlotRenderElement> _srcElements = new List<PlotRenderElement>();

        public void AddPlotRenderElement(PlotRenderElement element)
        {
            _srcElements.Add(element);
        }

        public List<PlotRenderElement> AllElements => _srcElements;

        /// <summary>
        /// Null when the group is empty; RenderXPos and ValidForDisplay read it without a null
        /// check, so they rely on at least one element being present.
        /// </summary>
        protected PlotRenderElement FirstElement
        {
            get
            {
                if (_srcElements.Count > 0)
                    return _srcElements[0];
                return null;
            }
        }

        public double RenderXPos => FirstElement.RenderXPos;

        public DateTime RenderTime => FirstElement?.DisplayTime ?? DateTime.MinValue;

        public bool ValidForDisplay => FirstElement.ValidForDisplay;

        /// <summary>
        /// The single value of a group is the mean of its members' display values, e.g. 2, 4 and 9
        /// give 5.
        /// </summary>
        public double SingleVal => MeanVal;

        public bool IsNullValue => _srcElements.Count < 1;

        public bool IsMultiVal => _srcElements.Count > 1;

        public double MinVal 
        {
            get
            {
                if (_srcElements != null && _srcElements.Count > 0)
                    return _srcElements.Min(p => p.DisplayValue);
                return double.NaN;
            }
        }

        public double MaxVal 
        {
            get
            {
                if (_srcElements != null && _srcElements.Count > 0)
                    return _srcElements.Max(p => p.DisplayValue);
                return double.NaN;
            }
        }

        public double MeanVal 
        {
            get
            {
                if (_srcElements != null && _srcElements.Count > 0)
                    return _srcElements.Average(p => p.DisplayValue);
                return double.NaN;
            }
        }

        public double GetPercentileVal(int percentile)
        {
            if (_srcElements == null || _srcElements.Count == 0)
                return double.NaN;

            // Nearest-rank percentile: with 5 elements and percentile 50, 2.5 rounds up to 3 and
            // the third smallest value (index 2) is returned; percentile 0 still returns the
            // smallest.
            var n = (int)Math.Ceiling(_srcElements.Count / 100.0 * percentile);
            return _srcElements.OrderBy(p => p.DisplayValue).ElementAt(Math.Max(n - 1, 0)).DisplayValue;
        }

        public double SingleYPos => MeanYPos;

        public double MinYPos 
        {
            get
            {
                if (_srcElements != null && _srcElements.Count > 0)
                    return _srcElements.Min(p => p.RenderYPos);
                return double.NaN;
            }
        }

        public double MaxYPos 
        {
            get
            {
                if (_srcElements != null && _srcElements.Count > 0)
                    return _srcElements.Max(p => p.RenderYPos);
                return double.NaN;
            }
        }

        public double MeanYPos 
        {
            get
            {
                if (_srcElements != null && _srcElements.Count > 0)
                    return _srcElements.Average(p => p.RenderYPos);
                return double.NaN;
            }
        }

        public double GetPercentileYPos(int percentile)
        {
            if (_srcElements == null || _srcElements.Count == 0)
                return double.NaN;

            var n = (int)Math.Ceiling(_srcElements.Count / 100.0 * percentile);
            // Ranks the elements by DisplayValue, not by y, and returns the chosen element's
            // RenderYPos.
            return _srcElements.OrderBy(p => p.DisplayValue).ElementAt(Math.Max(n - 1, 0)).RenderYPos;
        }

        /// <summary>
        /// Hides every member, so the group drops out of PointForXPos unless thinned points are
        /// requested.
        /// </summary>
        public void SetInvalidForDisplay()
        {
            foreach (var plotRenderElement in _srcElements)
                plotRenderElement.ValidForDisplay = false;
        }

        /// <summary>
        /// Moves every member to the same xPos and recomputes each y from its own value, or uses
        /// YOverride when that is set, marking them all visible.
        /// </summary>
        public void SetValidForDisplay(RenderReferenceParams refParams, double xPos)
        {
            foreach (var plotRenderElement in _srcElements)
            {
                plotRenderElement.ValidForDisplay = true;
                plotRenderElement.RenderXPos = xPos;
                plotRenderElement.RenderYPos = !double.IsNaN(refParams.YOverride)
                    ? refParams.YOverride
                    : refParams.DependentScale.ValueToScreenOffset(plotRenderElement.DisplayValue);
            }
        }
    }
}
