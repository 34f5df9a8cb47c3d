/*
 * Holds a product's time series and picks the series a chart shows for a requested date range.
 * MergeData adds incoming series to AllDataSeries. Forecast series are kept side by side by
 * SeriesId; other types are folded into the first stored series. GetPrimaryDataSeries then returns
 * one series, chosen or stitched according to DataSourceType, UseAnalysisTime, ShowExtendedData
 * and the Manager's viewport state. GetAllDataSeriesWithMeanValue averages overlapping series.
 * GetDataSourceAvailabilityExtent, GetDefaultStart and GetDefaultEnd derive ranges from
 * ProductSummary and InitialDefaultExtentLocal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using CommonElements.UnitOfMeasure.Unit;

namespace ChartViewer.Components
{
    public class BasicMintakaDataSource :  IDataSource
    {
        public bool UseInitialDefaultExtent { get; set; } = false;
        public bool IsShared { get; set; }
        public DateRange InitialDefaultExtentLocal { get; set; }
        public ProductSummary ProductSummary { get; set; }
        public bool SampleOnHours { get; set; } = false;
        public bool SampleOnMins { get; set; } = false;
        public bool SampleUtc { get; set; } = true;
        public DateTime SampleStartDateUtc { get; set; } = DateTime.UtcNow;
        public long HoursSampleVal { get; set; } = 0;
        public long MinsSampleVal { get; set; } = 0;
        public bool ShiftClimatologySample { get; set; } = false;
        public bool ClimatologyNeedYearCalc { get; set; } = false;
        public bool ShiftClimatologySampleYear { get; set; } = true;
        public string ClimatologyYearOffset { get; set; } = "";
        public string ShortName
        {
            get
            {
                if (ProductSummary == null)
                    return "";
                // Without a ShortName, falls back to the last non-empty ';'-separated segment of
                // Name, so "A;B;" gives "B". A Name made only of separators gives null.
                if (string.IsNullOrWhiteSpace(ProductSummary.ShortName)) 
                    return ProductSummary.Name.Split(new [] {';'}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                return ProductSummary.ShortName;
            }
        }

        public DataSourcesManager Manager { get; set; }
        public string DataSourceKey { get; set; }
        public long ProductId { get; set; }
        public string ExternalProductId { get; set; } = "";
        public long InitialExtentSeconds { get; set; }
        public DataSourceType DataSourceType { get; set; }
        public long ModelForecastLengthSeconds { get; set; }
        /// <summary>
        /// Getter-only, so callers fill it in place. MergeData keeps one entry per SeriesId for
        /// forecasts and a single combined entry for other types.
        /// </summary>
        public List<TupleSeries> AllDataSeries { get; } = new List<TupleSeries>();
        public DateRange CurrentExtent { get; set; }
        public IUnit DatabaseUnitOfMeasure { get; set; }
        public IUnit DisplayUnitOfMeasure { get; set; }
        public bool IsFixedExtent { get; set; }
        public bool UseAnalysisTime { get; set; }
        public DateTime RequestedAnalysisTime { get; set; }
        public bool ShowExtendedData { get; set; }

        #region events

        public event EventHandler DataUpdated;

        #endregion

        #region functions

        /// <summary>
        /// Get Forecast: If show extendes data get all (ordered by analaysis time), otherwise pick the one based on analysis time
        /// Get Observed: will always use the last
        /// </summary>
        /// <param name="extent">extedns requested</param>
        /// <returns>Tuple series satisfying above combination</returns>
        public TupleSeries GetPrimaryDataSeries(DateRange extent)
        {
            // An empty store yields an empty series rather than null, so callers can read Tuples
            // directly. Its AnalysisTime and CurrentExtent stay unset.
            if (AllDataSeries.Count == 0)
                return new TupleSeries()
                {
                    SeriesId = 0,
                    Tuples = new List<Tuple>()
                };

            if (DataSourceType.Equals(DataSourceType.Forecast))
            {
                if (UseAnalysisTime)
                {
                    // Needs an exact match on the requested analysis time. With no match,
                    // selection falls through to the rules below.
                    var data = AllDataSeries.FirstOrDefault(p => p.AnalysisTime.Equals(RequestedAnalysisTime));
                    if (data != null) 
                        return data;
                }

                // On the default viewport, or without extended data, the series with the latest
                // AnalysisTime is returned as stored.
                if (Manager.IsDefaultViewPort || !ShowExtendedData) 
                    return AllDataSeries.MaxBy(s => s.AnalysisTime);
                
                // Walks series newest first, so at any validity time the newest forecast's value
                // wins. Example with extent 06–18: an 12:00 run covering 12–18 supplies 12–18, and
                // an 06:00 run fills 06–11.
                TupleSeries dataSeries = null;
                foreach (var series in AllDataSeries.OrderByDescending(s => s.AnalysisTime))
                {
                    // Skips series that have no tuples or that lie wholly before or after the
                    // extent.
                    if (!series.Tuples.Any() || series.Tuples.Max(t => t.ValidityTime) < extent.Start)
                        continue;
                    if (series.Tuples.Min(t => t.ValidityTime) > extent.End)
                        continue;
                    if (dataSeries == null)
                    {
                        // The newest overlapping series is copied into a new list, so adding older
                        // tuples does not grow the stored series. All of its tuples are copied,
                        // including any outside the extent.
                        dataSeries = new TupleSeries()
                        {
                            SeriesId = series.SeriesId,
                            AnalysisTime = series.AnalysisTime,
                            CurrentExtent = series.CurrentExtent,
                            DataSource = series.DataSource,
                            IsForecast = series.IsForecast,
                            Tuples = new List<Tuple>(series.Tuples)
                        };
                    }

                    else
                    {
                        foreach (var t in series.Tuples)
                        {
                            // Older series only fill validity times not yet present and lying
                            // inside the extent.
                            if (dataSeries.Tuples.Any(t1 => t1.ValidityTime == t.ValidityTime))
                                continue;
                            if (t.ValidityTime > extent.End || t.ValidityTime < extent.Start)
                                continue;
                            // Stamps the tuple with its source run's analysis time. The tuple
                            // object is shared with AllDataSeries, so the stamp shows there too.
                            t.AnalysisTime = series.AnalysisTime;
                            dataSeries.Tuples.Add(t);
                        }
                    }
                }

                // dataSeries stays null when no series overlaps the extent, and then null is
                // returned. Sorting is needed because older tuples were appended after the newer
                // ones. CurrentExtent is still the newest series' extent, not the stitched range.
                if (dataSeries != null)
                {
                    var temp = dataSeries.Tuples.OrderBy(t => t.ValidityTime).ToList();
                    dataSeries.Tuples = temp;
                }
                return dataSeries;

            }
            // Non-forecast types return the last entry. When filled by MergeData, this is the
            // single combined series.
            return AllDataSeries[AllDataSeries.Count - 1];
        }

        public List<TupleSeries> GetAllDataSeriesForExtent(DateRange extent)
        {
            // Overlap test, inclusive at both ends: keeps series whose extent ends at or after the
            // requested start and starts at or before the requested end.
            return AllDataSeries.Where(p => (p.CurrentExtent.End.Ticks >= extent.Start.Ticks) && (!(p.CurrentExtent.Start.Ticks > extent.End.Ticks))).ToList();
        }

        public TupleSeries GetAllDataSeriesWithMeanValue(DateRange extent)
        {
            var tupleList = GetAllDataSeriesForExtent(extent);
            if (tupleList == null || !tupleList.Any())
                return null;
            // The result's extent spans from the earliest start to the latest end of the selected
            // series.
            var returnSeries = new TupleSeries
            {
                SeriesId = 0,
                CurrentExtent = new DateRange(tupleList.Min(d => d.CurrentExtent.Start), tupleList.Max(d => d.CurrentExtent.End)),
                IsForecast = true,
                DataSource = this,
                Tuples = new List<Tuple>()
            };
            var allTuple = new List<Tuple>();
            tupleList.ForEach(d =>
            {
                allTuple.AddRange(d.Tuples);
            });
            // Tuples sharing a validity time are averaged, so values 2 and 4 at the same time give
            // 3. The output is not explicitly sorted and carries no AnalysisTime.
            var groupedValues = allTuple.GroupBy(t => t.ValidityTime).ToDictionary(k => k.Key, v => v.ToList());
            foreach (var validityTime in groupedValues.Keys)
            {
                var meanValue = groupedValues[validityTime].Average(t => t.Value);
                returnSeries.Tuples.Add(new Tuple
                {
                    ValidityTime = validityTime,
                    Value = meanValue
                });
            }
            return returnSeries;
        }

        public void MergeData(List<TupleSeries> newData)
        {
             switch (DataSourceType)
             {
                case DataSourceType.Forecast:
                    foreach (var tupleSeries in newData)
                    {
                        // A series whose SeriesId is already stored is dropped. Existing data is
                        // kept, not replaced.
                        if (AllDataSeries.Any(p => p.SeriesId == tupleSeries.SeriesId))
                            continue; // Data for this series is already present in the data source, ignore
                        tupleSeries.DataSource = this;
                        AllDataSeries.Add(tupleSeries);
                    }
                    break;
                default:
                    foreach (var series in newData)
                    {
                        series.DataSource = this;
                        // The first incoming series becomes the stored series itself. Later series
                        // only contribute their tuples.
                        if (AllDataSeries.Count == 0)
                            AllDataSeries.Add(series);
                        else 
                        {
                            var tempSeries = AllDataSeries[0];
                            // Union drops duplicates as Tuple equality defines them. The combined
                            // list is then re-sorted by validity time ticks.
                            tempSeries.Tuples = tempSeries.Tuples.Union(series.Tuples).OrderBy(p => p.ValidityTime.Ticks).ToList();
                        }
                    }
                 break;
             }
        }

        public DateRange GetDataSourceAvailabilityExtent()
        {
            if (ProductSummary == null)
                return null;
            DateTime start, end;
            // Uses the product's stated data range when both ends are present and not the
            // MinValue/MaxValue sentinels, converted to local time.
            if (ProductSummary.DataStart != null && ProductSummary.DataEnd != null && ProductSummary.DataStart != DateTime.MinValue && ProductSummary.DataEnd != DateTime.MaxValue)
            {
                start = ProductSummary.DataStart.Value.ToLocalTime();
                end = ProductSummary.DataEnd.Value.ToLocalTime();
            }
            else
            {
                if (ProductSummary.IsForecast)
                {
                    // A forecast product yields null unless it is a ForecastProductSummary with a
                    // LatestForecastStart.
                    if (!(ProductSummary is ForecastProductSummary forecast) || forecast.LatestForecastStart == null)
                        return null;

                    start = forecast.LatestForecastStart.Value.ToLocalTime();
                    // The end is the latest run start plus the summary's own InitialExtentSeconds,
                    // not this class's property.
                    end = start.AddSeconds(forecast.InitialExtentSeconds);
                }
                else
                {
                    // Observed products without stated bounds get a fixed local start running up
                    // to the current local time.
                    start = new DateTime( 2000, 1, 1, 0, 0, 0, DateTimeKind.Local);
                    end = new DateTime(DateTime.Now.Ticks, DateTimeKind.Local);
                }
            }

            return new DateRange(start, end);
        }

        /// <summary>
        /// implemented for Coverage Confirm chart, it will determine the panning end of left axis
        /// </summary>
        /// <returns></returns>
        public DateTime GetDefaultStart()
        {
            // Falls back to the initial default extent. For forecasts it takes the start of
            // whatever GetPrimaryDataSeries selects, which depends on the analysis-time and
            // viewport rules. ProductSummary must be set.
            DateTime start = InitialDefaultExtentLocal.Start;
            if (ProductSummary.IsForecast)
            {
                var dataSery = GetPrimaryDataSeries(InitialDefaultExtentLocal);
                if (dataSery?.CurrentExtent != null)
                {
                    start = dataSery.CurrentExtent.Start;
                }
            }
            return start;
        }


        /// <summary>
        /// implemented for Coverage Confirm chart, it will determine the panning end of right axis
        /// </summary>
        /// <returns></returns>
        public DateTime GetDefaultEnd()
        {
            // Mirrors GetDefaultStart for the right edge. For forecasts it uses the selected
            // series' CurrentExtent end, which for a stitched series is the newest run's end.
            DateTime end = InitialDefaultExtentLocal.End;
            if (ProductSummary.IsForecast)
            {
                var dataSery = GetPrimaryDataSeries(InitialDefaultExtentLocal);
                if (dataSery?.CurrentExtent != null)
                {
                    end = dataSery.CurrentExtent.End;
                }
            }
            return end;
        }

        #endregion
    }

}
