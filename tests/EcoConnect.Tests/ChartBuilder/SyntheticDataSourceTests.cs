/*
 * Checks the fixed synthetic data that SyntheticDataSource builds without any server, including
 * the cap on its offset argument.
 */
using Dalveno.EcoConnect3.ECModChartBuilder.Model;
using Xunit;

namespace EcoConnect.Tests.ChartBuilder;

// The visual editor draws every plot over this fixed data (1 to 3 May 2010).
public class SyntheticDataSourceTests
{
    [Fact]
    public void FullRangeData_IsFourHourlySeriesOverTheFixedTwoDays()
    {
        var source = new SyntheticDataSource();
        source.BuildFullRangeDataSource();

        Assert.Equal(4, source.AllDataSeries.Count);
        Assert.Same(source.AllDataSeries[0], source.GetPrimaryDataSeries(source.CurrentExtent));
        Assert.All(source.AllDataSeries, series =>
        {
            // 49 points from the first day to the end of the second give one per hour: 48 hourly
            // steps plus the starting point.
            Assert.Equal(49, series.Tuples.Count);
            Assert.Equal(new DateTime(2010, 5, 1), series.Tuples[0].ValidityTime);
            Assert.Equal(new DateTime(2010, 5, 3), series.Tuples[48].ValidityTime);
            Assert.All(series.Tuples, t => Assert.InRange(t.Value, 25.0, 75.0));
        });
    }

    [Fact]
    public void SyntheticData_OffsetAboveTwelveIsCapped()
    {
        var capped = new SyntheticDataSource();
        capped.BuildSyntheticData(20, 0);
        var twelve = new SyntheticDataSource();
        twelve.BuildSyntheticData(12, 0);

        // An offset of 20 gives the same values as 12, so any offset above 12 behaves as 12.
        Assert.Equal(twelve.AllDataSeries[0].Tuples.Select(t => t.Value), capped.AllDataSeries[0].Tuples.Select(t => t.Value));
    }
}
