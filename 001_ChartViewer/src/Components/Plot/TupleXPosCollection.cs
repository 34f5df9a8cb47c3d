/*
 * Holds tuples grouped at one screen x position, each carrying its converted value and screen
 * coordinates. Min, max, mean and the nearest-rank percentile are taken over the converted display
 * values, and an empty group yields NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChartViewer.Components.Plot
{
    public class ConvertedRenderTuple
    {
        public Tuple Tuple { get; set; }
        /// <summary>
        /// AnalysisTime reports the wrapped tuple's ValidityTime, or null when no tuple is set;
        /// RawValue falls back to 0.
        /// </summary>
        public DateTime? AnalysisTime => Tuple?.ValidityTime;
        public double RawValue => Tuple?.Value ?? 0;
        public double DisplayValue { get; set; }
        public double RenderXPos { get; set; }

        public double YPos { get; set; }
    }

    public class RenderTupleXPosCollection
    {
        private List<ConvertedRenderTuple> _tuples = new List<ConvertedRenderTuple>();

        public double RenderXPos { get; set; }

        public DateTime RenderTime { get; set; }

        public List<ConvertedRenderTuple> Tuples => _tuples;

        public double MinVal
        {
            get
            {
                if (_tuples != null && _tuples.Count > 0)
                {
                    return _tuples.Min(p => p.DisplayValue);
                }
                return double.NaN;
            }
        }

        public double MaxVal
        {
            get
            {
                if (_tuples != null && _tuples.Count > 0)
                {
                    return _tuples.Max(p => p.DisplayValue);
                }
                return double.NaN;
            }
        }

        public double MeanVal
        {
            get
            {
                if (_tuples != null && _tuples.Count > 0)
                {
                    return _tuples.Average(p => p.DisplayValue);
                }
                return double.NaN;
            }
        }


        public double GetPercentile(int percentile)
        {
            if (_tuples == null || _tuples.Count == 0)
                return double.NaN;

            // Uses the same nearest-rank rule as MultiSeriesXPosElement: 4 tuples at percentile 75
            // give ceil(3) = 3, so the third smallest value is returned.
            var n = (int)Math.Ceiling(_tuples.Count / 100.0 * percentile);
            return _tuples.OrderBy(p => p.DisplayValue).ElementAt(Math.Max(n - 1, 0)).DisplayValue;
        }

    }
}
