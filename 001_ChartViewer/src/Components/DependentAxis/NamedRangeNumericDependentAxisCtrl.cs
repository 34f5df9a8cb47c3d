using System.Collections.Generic;
using ChartViewer.Components.Plot;

namespace ChartViewer.Components.DependentAxis
{
    /// <summary>
    /// A numeric axis whose scale is divided into named, coloured ranges.
    /// </summary>
    public class NamedRangeNumericDependentAxisCtrl : NumericDependentAxisCtrl
    {
        public List<RangeBucket> Buckets { get; } = new List<RangeBucket>();
    }
}
