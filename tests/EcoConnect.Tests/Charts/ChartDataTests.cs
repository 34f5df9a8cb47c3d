/*
 * Covers the chart viewer's data pipeline: loading sources through the manager, merging runs and
 * observations, deriving arithmetic sources, thinning elements for display, and the spread of
 * several runs. All times are hours after the fixture's day in local time. Run builds a series
 * whose extent spans its first to last value, and Elements builds render elements that all start
 * valid for display. HourScale maps one hour to one screen unit from the axis minimum and
 * IdentityScale passes values through, so screen distances in the assertions are plain hours and
 * values.
 */
using ChartViewer.Components;
using ChartViewer.Components.CommonTimeAxis;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Components.Plot;
using CommonElements.UnitOfMeasure.Unit;
using EcChartDefinition.Resources;
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using Xunit;
using Tuple = ChartViewer.Components.Tuple;

namespace EcoConnect.Tests.Charts;

[Collection(MintakaServerCollection.Name)]
public class ChartDataTests
{
    /// <summary>
    /// Converted to local time; every expected time in these tests is derived from it through At.
    /// </summary>
    private static DateTime Start => MintakaServerFixture.Day.ToLocalTime();

    public ChartDataTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectProductService>();
    }

    private static DateTime At(int hour) => Start.AddHours(hour);

    private static BasicMintakaDataSource Source(string key, long productId, DataSourceType type) =>
        new BasicMintakaDataSource { DataSourceKey = key, ProductId = productId, DataSourceType = type };

    [Fact]
    public async Task LoadData_LoadsEachSourcesDataForTheRangeAndDerivesTheArithmeticSources()
    {
        var manager = new DataSourcesManager();
        var forecast = Source("fc", 1, DataSourceType.Forecast);
        var observed = Source("obs", 2, DataSourceType.Observation);
        // Adds the forecast source to itself, so its values are the forecast's doubled.
        var doubled = new BasicArithmeticDataSource { DataSourceKey = "sum", DataSource1 = forecast, DataSource2 = forecast, ArithmeticOp = ArithemeticOpType.Addition };
        foreach (var source in new IDataSource[] { forecast, observed, doubled })
        {
            manager.AddDataSource(source);
            // Each source is added to the manager and also given it as Manager.
            source.Manager = manager;
        }

        await manager.LoadData(new DateRange(At(0), At(12)));

        // The server holds two runs, 11 and 12, of the forecast product.
        Assert.Equal(new long[] { 11, 12 }, forecast.AllDataSeries.Select(s => s.SeriesId));
        var latest = forecast.GetPrimaryDataSeries(forecast.CurrentExtent);
        Assert.Equal(At(12), latest.AnalysisTime);
        // The latest run, analysed at hour 12, has only one value inside the requested 0 to 12 h
        // range.
        Assert.Equal(new[] { At(12) }, latest.Tuples.Select(t => t.ValidityTime));
        Assert.Equal(new[] { 0, 6, 12 }, observed.GetPrimaryDataSeries(observed.CurrentExtent).Tuples.Select(t => (int)(t.ValidityTime - Start).TotalHours));
        Assert.Equal(new[] { 25.0, 30.0, 43.0 }, doubled.AllDataSeries[0].Tuples.Select(t => t.Value));
        // The manager takes the forecast product as its controlling forecast source.
        Assert.Equal(1, manager.ControllingForecastDataSource.ProductId);
    }

    [Fact]
    public void GetPrimaryDataSeries_ExtendsTheLatestRunWithOlderRunsWhenExtendedDataIsShown()
    {
        var forecast = Source("fc", 1, DataSourceType.Forecast);
        forecast.Manager = new DataSourcesManager { IsDefaultViewPort = false };
        forecast.ShowExtendedData = true;
        forecast.MergeData(new List<TupleSeries> { Run(11, 0, (0, 1.0), (6, 2.0)), Run(12, 6, (6, 3.0), (12, 4.0)) });
        // Merging run 12 again with a new value at hour 6 does not replace its stored value, as
        // the expected 3.0 below shows.
        forecast.MergeData(new List<TupleSeries> { Run(12, 6, (6, 9.0)) });

        var series = forecast.GetPrimaryDataSeries(new DateRange(At(0), At(12)));

        // Run 11 gives hour 0 (1.0) and the newer run 12 gives hours 6 and 12 (3.0 and 4.0). Run
        // 11's hour 6 value of 2.0 is dropped because run 12 covers that time.
        Assert.Equal(new[] { 1.0, 3.0, 4.0 }, series.Tuples.Select(t => t.Value));
        // The first value keeps the older run's analysis time, which shows where it came from.
        Assert.Equal(At(0), series.Tuples[0].AnalysisTime);
    }

    [Fact]
    public void GetPrimaryDataSeries_SkipsARunWithoutValuesWhenExtendedDataIsShown()
    {
        var forecast = Source("fc", 1, DataSourceType.Forecast);
        forecast.Manager = new DataSourcesManager { IsDefaultViewPort = false };
        forecast.ShowExtendedData = true;
        // Run 12 is newer but holds no tuples, so the series is built from run 11 alone.
        forecast.MergeData(new List<TupleSeries> { Run(11, 0, (0, 1.0), (6, 2.0)), new TupleSeries { SeriesId = 12, AnalysisTime = At(6), Tuples = new List<Tuple>() } });

        var series = forecast.GetPrimaryDataSeries(new DateRange(At(0), At(12)));

        Assert.Equal(new[] { 1.0, 2.0 }, series.Tuples.Select(t => t.Value));
    }

    [Fact]
    public void MergeData_AddsEachObservationOnce()
    {
        var observed = Source("obs", 2, DataSourceType.Observation);

        observed.MergeData(new List<TupleSeries> { Run(0, 0, (0, 1.0), (6, 2.0)) });
        // Hour 6 with value 2.0 arrives in both merges but is stored once.
        observed.MergeData(new List<TupleSeries> { Run(0, 0, (6, 2.0), (12, 3.0)) });

        Assert.Equal(new[] { 1.0, 2.0, 3.0 }, observed.AllDataSeries.Single().Tuples.Select(t => t.Value));
    }

    [Fact]
    public void UpdateRange_GivesNaNForADivisionByZero()
    {
        var first = Source("a", 2, DataSourceType.Observation);
        var second = Source("b", 3, DataSourceType.Observation);
        first.MergeData(new List<TupleSeries> { Run(0, 0, (0, 4.0), (6, 6.0)) });
        second.MergeData(new List<TupleSeries> { Run(0, 0, (0, 2.0), (6, 0.0)) });
        var ratio = new BasicArithmeticDataSource { DataSource1 = first, DataSource2 = second, ArithmeticOp = ArithemeticOpType.Division };

        ratio.UpdateRange(new DateRange(At(0), At(6)));

        // Hour 0 gives 4 / 2 = 2, and hour 6 divides 6 by 0, which yields NaN rather than an
        // exception.
        Assert.Equal(new[] { 2.0, double.NaN }, ratio.AllDataSeries[0].Tuples.Select(t => t.Value));
    }

    [Fact]
    public void UpdateRange_DerivesNoObservationWhileASourceHasNoData()
    {
        var first = Source("a", 2, DataSourceType.Observation);
        var second = Source("b", 3, DataSourceType.Observation);
        first.MergeData(new List<TupleSeries> { Run(0, 0, (0, 4.0), (6, 6.0)) });
        var sum = new BasicArithmeticDataSource { DataSource1 = first, DataSource2 = second, ArithmeticOp = ArithemeticOpType.Addition };

        sum.UpdateRange(new DateRange(At(0), At(6)));

        // While the second source has no data, no series is derived at all, not even a partial
        // one.
        Assert.Empty(sum.AllDataSeries);
    }

    [Fact]
    public void ConvertAndThinTupleList_HidesValuesCloserThanAnElementAndDropsThoseOutsideTheAxis()
    {
        // The axis runs from hour -2 to hour 10, so each hour sits at screen offset hour + 2.
        var converter = new TupleToPlotElementConverter(new IdentityScale(), new HourScale(At(-2), At(10)), null);
        var series = Run(0, 0, (0, 1.0), (1, 2.0), (4, 3.0), (5, 4.0), (12, 5.0));

        // Hour 12 falls at offset 14, past the axis maximum of 12, and is dropped. With a spacing
        // of 3, hour 1 (offset 3) and hour 5 (offset 7) each lie one unit after a shown element,
        // so they are kept but marked hidden.
        var elements = converter.ConvertAndThinTupleList(series, 3).Elements;

        Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, elements.Select(e => e.DisplayValue));
        Assert.Equal(new[] { true, false, true, false }, elements.Select(e => e.ValidForDisplay));
    }

    [Fact]
    public void MultiSeriesElementCollection_GivesTheSpreadOfTheRunsAtEachTime()
    {
        var collection = new MultiSeriesElementCollection();
        collection.AddSeries(Elements((0, 1.0), (6, 5.0)));
        // The runs overlap only at hour 6, so the collection has three x positions (0, 6 and 12),
        // and only the middle one holds two values.
        collection.AddSeries(Elements((6, 2.0), (12, 7.0)));
        collection.PrepareXValData();

        var elements = collection.AllXPosElements();

        Assert.Equal(new[] { false, true, false }, elements.Select(e => e.IsMultiVal));
        Assert.Equal(2.0, elements[1].MinVal);
        // At hour 6 the spread runs from run two's 2.0 to run one's 5.0.
        Assert.Equal(5.0, elements[1].MaxVal);
    }

    [Fact]
    public void PointForXPos_SkipsThinnedElementsUnlessAskedToIncludeThem()
    {
        var multi = new MultiSeriesElementCollection();
        multi.AddSeries(Elements((0, 1.0), (1, 2.0)));
        multi.PrepareXValData();
        var single = new SingleSeriesRenderElementCollection { Series = Elements((0, 1.0), (1, 2.0)) };

        foreach (var collection in new IRenderElementCollection[] { single, multi })
        {
            // Hides the element at hour 1 and sets each render position to its hour, so x position
            // 1 lands on the hidden element.
            collection.AllSeries()[0].Elements[1].ValidForDisplay = false;
            collection.AllSeries()[0].Elements.ForEach(e => e.RenderXPos = (e.DisplayTime - Start).TotalHours);

            Assert.Equal(At(1), collection.PointForXPos(1, 0, true).RenderTime);
            // Without thinned elements, the query at x position 1 falls back to the shown element
            // at hour 0.
            Assert.Equal(At(0), collection.PointForXPos(1, 3, false).RenderTime);
        }
    }

    private static TupleSeries Run(long id, int analysisHour, params (int Hour, double Value)[] values) => new TupleSeries
    {
        SeriesId = id,
        AnalysisTime = At(analysisHour),
        CurrentExtent = new DateRange(At(values.First().Hour), At(values.Last().Hour)),
        Tuples = values.Select(v => new Tuple { ValidityTime = At(v.Hour), Value = v.Value }).ToList()
    };

    private static PlotRenderElementSeries Elements(params (int Hour, double Value)[] values) => new PlotRenderElementSeries
    {
        Elements = values.Select(v => new PlotRenderElement { DisplayTime = At(v.Hour), DisplayValue = v.Value, ValidForDisplay = true }).ToList()
    };

    // One pixel per hour from the axis start.
    private class HourScale(DateTime min, DateTime max) : ICommonTimeScaleConverter
    {
        /// <summary>
        /// One screen unit per hour, measured from the axis minimum.
        /// </summary>
        public double ValueToScreenOffset(DateTime value) => (value - min).TotalHours;
        public DateTime ScreenOffsetToValue(double screenOffset) => min.AddHours(screenOffset);
        public DateTime ScaleConverterMinimum => min;
        public DateTime ScaleConverterMaximum => max;
        public bool ClimatologyMode => false;
        public bool DisplayUtc => false;
    }

    /// <summary>
    /// Leaves values unchanged on a 0 to 100 scale with no padding and no unit.
    /// </summary>
    private class IdentityScale : IDependentScaleConverter
    {
        public double ValueToScreenOffset(double value) => value;
        public double ScreenOffsetToValue(double screenOffset) => screenOffset;
        public double ScaleConverterMinimum => 0;
        public double ScaleConverterMaximum => 100;
        public double LowPadding => 0;
        public double HighPadding => 0;
        public IUnit GetAxisUnit() => null;
    }
}
