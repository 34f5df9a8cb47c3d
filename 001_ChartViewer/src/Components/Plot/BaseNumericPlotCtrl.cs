using System;
using System.Linq;

namespace ChartViewer.Components.Plot
{
    /// <summary>
    /// A plot of numeric values against a numeric axis, with accumulation over intervals.
    /// </summary>
    public class BaseNumericPlotCtrl : BasePlotCtrl
    {
        public bool IgnoreSmallValues { get; set; }
        public double SmallValueTolerance { get; set; }

        public double LowPadding => DependentScale?.LowPadding ?? 0;

        /// <summary>
        /// The usual spacing in seconds of the values of the primary series (the most frequent gap).
        /// </summary>
        public double? GetDefaultTimeInterval()
        {
            var series = ValueDataSource?.GetPrimaryDataSeries(GetCommonRange());
            if (series == null || series.Tuples.Count < 2)
                return null;
            var times = series.Tuples.Select(t => t.ValidityTime).OrderBy(t => t).ToList();
            return times.Skip(1).Select((t, i) => (t - times[i]).TotalSeconds).Where(s => s > 0)
                .GroupBy(s => s).OrderByDescending(g => g.Count()).ThenBy(g => g.Key)
                .Select(g => (double?)g.Key).FirstOrDefault();
        }

        /// <summary>
        /// The smallest spacing in seconds between displayed elements.
        /// </summary>
        public double? GetMinimumDisplayTimeIntervalInSecond(IRenderElementCollection renderData)
        {
            var times = renderData?.AllXPosElements().Where(e => e.ValidForDisplay).Select(e => e.RenderTime)
                .OrderBy(t => t).ToList();
            if (times == null || times.Count < 2)
                return null;
            return times.Skip(1).Select((t, i) => (t - times[i]).TotalSeconds).Where(s => s > 0)
                .Select(s => (double?)s).DefaultIfEmpty(null).Min();
        }

        /// <summary>
        /// Where the accumulation interval is a whole multiple of the data interval, sums the values
        /// over each accumulation interval. Returns whether anything was summed.
        /// </summary>
        public bool UpdateRenderDataForDivisor(double timeIntervalSeconds, double accumulationIntervalSeconds)
        {
            if (timeIntervalSeconds <= 0 || accumulationIntervalSeconds <= timeIntervalSeconds
                || accumulationIntervalSeconds % timeIntervalSeconds != 0)
                return false;
            UpdateRenderDataForAccumulateUp(timeIntervalSeconds, accumulationIntervalSeconds);
            return true;
        }

        /// <summary>
        /// Sums the values over each accumulation interval, rounding the number of values up.
        /// </summary>
        public void UpdateRenderDataForAccumulateUp(double timeIntervalSeconds, double accumulationIntervalSeconds)
        {
            if (timeIntervalSeconds <= 0 || RenderData == null)
                return;
            var count = (int)Math.Ceiling(accumulationIntervalSeconds / timeIntervalSeconds);
            if (count <= 1)
                return;
            foreach (var series in RenderData.AllSeries())
                RenderRefParams.UpdateDataForAccumulateUp(series, count);
            RenderData.PrepareXValData();
        }
    }
}
