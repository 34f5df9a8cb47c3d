/*
 * Holds a chart's data sources and loads their values from the product service. LoadData groups
 * the product sources by the time range each needs, makes one service call per group, merges the
 * returned series into each source and sets its current extent. It then updates the derived
 * sources for the requested extent and records LastUpdateTime, which plots copy as their prepare
 * time. Lookups by key and the controlling forecast take the first matching source in insertion
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ChartViewer.Model;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;

namespace ChartViewer.Components
{
    /// <summary>
    /// Holds the data sources of a chart, loads their data from the product service for the
    /// viewport and keeps the derived sources up to date.
    /// </summary>
    public class DataSourcesManager
    {
        /// <summary>
        /// Kept in insertion order, which decides which source wins when FindByKey or
        /// ControllingForecastDataSource has several matches.
        /// </summary>
        public List<IDataSource> DataSources { get; } = new List<IDataSource>();

        public ChartVisualModel ChartModel { get; set; }

        public bool IsClimatologyMode { get; set; }

        /// <summary>
        /// True while the chart shows its default range: forecast sources then show their latest run only.
        /// </summary>
        public bool IsDefaultViewPort { get; set; } = true;

        /// <summary>
        /// Stays at DateTime.MinValue until the first LoadData finishes.
        /// BasePlotCtrl.UpdateRenderData copies it into RenderRefParams.CurrentPrepareTime.
        /// </summary>
        public DateTime LastUpdateTime { get; private set; } = DateTime.MinValue;

        public int StartDateOffsetInHours { get; set; }

        public string ControllingForecastKey { get; set; }

        public IDataSource ViewportStartInitialisingDataSource { get; set; }

        public IDataSource ViewportEndInitialisingDataSource { get; set; }

        public bool ContainsForecasts => DataSources.Any(d => d.DataSourceType == DataSourceType.Forecast);

        /// <summary>
        /// Falls back to the first forecast source when the key is null or matches nothing; null
        /// when there is no forecast source.
        /// </summary>
        public IDataSource ControllingForecastDataSource =>
            FindByKey(ControllingForecastKey) ?? DataSources.FirstOrDefault(d => d.DataSourceType == DataSourceType.Forecast);

        /// <summary>
        /// A ProductId of 0 marks a source without a product, so it is left out; repeated ids are
        /// listed once.
        /// </summary>
        public List<long> SourceProductIds => DataSources.Where(d => d.ProductId != 0).Select(d => d.ProductId).Distinct().ToList();

        public void AddDataSource(IDataSource dataSource)
        {
            DataSources.Add(dataSource);
        }

        public IDataSource FindByKey(string key)
        {
            // A null key returns null without searching; with duplicate keys the first source
            // added wins.
            return key == null ? null : DataSources.FirstOrDefault(d => d.DataSourceKey == key);
        }

        /// <summary>
        /// Loads the data of every product source for the extent (a fixed-extent source for its own
        /// extent), merges it into the sources, then recalculates the derived sources.
        /// </summary>
        public async Task LoadData(DateRange extent)
        {
            var productSources = DataSources.Where(d => d.ProductId != 0).ToList();
            // The group key is the range to fetch. A fixed-extent source with a default extent
            // uses that extent, and every other source uses the requested one. For example, two
            // fixed sources sharing one default extent plus three ordinary sources give two groups
            // and so two service calls.
            foreach (var group in productSources.GroupBy(d => d.IsFixedExtent && d.InitialDefaultExtentLocal != null
                         ? (d.InitialDefaultExtentLocal.Start, d.InitialDefaultExtentLocal.End)
                         : (extent.Start, extent.End)))
            {
                var range = new DateRange(group.Key.Item1, group.Key.Item2);
                // Groups are fetched one after another, each awaited, with local range bounds
                // converted to UTC and each product id requested once per group.
                var productData = await EcoConnectProductService.GetProductDataByIds(
                    group.Select(d => d.ProductId).Distinct().ToList(),
                    range.Start.ToUniversalTime(), range.End.ToUniversalTime());

                foreach (var source in group)
                {
                    // A null reply or a missing product leaves the source's data as it was, but
                    // its CurrentExtent is still set to the range below.
                    var data = productData?.FirstOrDefault(p => p.ProductId == source.ProductId);
                    if (data?.Data != null)
                    {
                        source.MergeData(data.Data.Select(d => BuildSeries(d, source)).ToList());
                    }
                    source.CurrentExtent = range;
                }
            }

            // Runs only after every product group has loaded. Derived sources get the requested
            // extent even when some of their inputs were fetched for a fixed extent.
            foreach (var derived in DataSources.OfType<IDerivedDataSource>())
            {
                derived.UpdateRange(extent);
                ((IDataSource)derived).CurrentExtent = extent;
            }

            LastUpdateTime = DateTime.Now;
        }

        private static TupleSeries BuildSeries(Data data, IDataSource source)
        {
            // One series per returned Data entry. Tuples are sorted by validity time, and a null
            // tuple list gives an empty series rather than a null one.
            return new TupleSeries
            {
                SeriesId = data.ForecastId,
                AnalysisTime = data.AnalysisTime,
                CurrentExtent = new DateRange(data.StartTime, data.EndTime),
                DataSource = source,
                IsForecast = source.DataSourceType == DataSourceType.Forecast,
                Tuples = (data.Tuples ?? new List<ProductTupleData>())
                    .Select(t => new Tuple { ValidityTime = t.ValidityTime, Value = t.DataValue })
                    .OrderBy(t => t.ValidityTime)
                    .ToList()
            };
        }
    }
}
