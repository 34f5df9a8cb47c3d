/*
 * Serves fixed synthetic chart data over 1 to 3 May 2010 through IDataSource. One of the Build
 * methods fills the series list, and the series getters then return that same list whatever extent
 * is asked for. Each Build call appends four series of 49 hourly sine-wave points, made by
 * BuildSingleSeries with frequency factors 0, 6, 12 and 18. Most other members return constants
 * matching the same 48-hour window, and their setters throw NotImplementedException, so callers
 * may read them but not assign them.
 */
namespace Dalveno.EcoConnect3.ECModChartBuilder.Model
{
    using System;
    using System.Collections.Generic;
    using CommonElements.UnitOfMeasure.Unit;
    using ChartViewer.Components;
    using Tuple = ChartViewer.Components.Tuple;

    public class SyntheticDataSource : IDataSource
    {
        #region Fields

        /// <summary>
        /// One field backs both the database and the display unit, so setting either one changes
        /// what both return.
        /// </summary>
        private IUnit _unitOfMeasure;
        /// <summary>
        /// Build methods only append and nothing here clears it, so calling two Build methods gives
        /// eight series.
        /// </summary>
        private List<TupleSeries> _allSeries = new List<TupleSeries>();

        #endregion

        #region IDataSource Members

        public IUnit DatabaseUnitOfMeasure
        {
            get { return _unitOfMeasure; }
            set { _unitOfMeasure = value; }
        }

        public IUnit DisplayUnitOfMeasure
        {
            get { return _unitOfMeasure; }
            set { _unitOfMeasure = value; }
        }

        public bool UseAnalysisTime { get; set; }

        public DateTime RequestedAnalysisTime {get; set; }
        public bool ShowExtendedData { get; set; }
        public bool ClimatologyNeedYearCalc { get; set; }
        public string ClimatologyYearOffset { get; set; }

        public List<TupleSeries> AllDataSeries
        {
            get { return _allSeries; }
        }

        #endregion

        #region IEcDataSource Members

        public event EventHandler DataUpdated;

        /// <summary>
        /// Ignores the extent; returns the first series added, or null when no Build method has
        /// run.
        /// </summary>
        public TupleSeries GetPrimaryDataSeries(DateRange extent)
        {
            if (_allSeries.Count == 0)
                return null;

            return this._allSeries[0];
        }

        /// <summary>
        /// Returns the live list itself, not a copy, for any extent.
        /// </summary>
        public List<TupleSeries> GetAllDataSeriesForExtent(DateRange extent)
        {
            return _allSeries;
        }

        public void MergeData(List<TupleSeries> newData)
        {
            throw new NotImplementedException();

        }

        public bool IsFixedExtent
        {
            get
            {
                return true;
            }
        }

        public DateRange InitialDefaultExtentLocal
        {
            get
            {
                return new DateRange(new DateTime(2010, 5, 1), new DateTime(2010, 5, 3));
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public DateRange GetDataSourceAvailabilityExtent()
        {
            return new DateRange(new DateTime(2010, 5, 1), new DateTime(2010, 5, 3));
        }

        public DateTime GetDefaultStart()
        {
            return new DateTime(2010, 5, 1);
        }

        public DateTime GetDefaultEnd()
        {
            throw new NotImplementedException();
        }

        public TupleSeries GetAllDataSeriesWithMeanValue(DateRange extent)
        {
            throw new NotImplementedException();
        }

        public bool SampleOnHours
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool SampleOnMins
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool SampleUtc
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public long HoursSampleVal
        {
            get
            {
                return 0;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public long MinsSampleVal
        {
            get
            {
                return 0;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool ShiftClimatologySample
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public DateTime SampleStartDateUtc
        {
            get
            {
                return new DateTime(2010, 5, 1);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool ShiftClimatologySampleYear
        {
            get
            {
                return false;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public DataSourcesManager Manager
        {
            get
            {
                return null;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string DataSourceKey
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public long ProductId
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string ExternalProductId
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string ShortName
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 48 * 60 * 60 = 172800 seconds, the same two days as the fixed extents here and the span
        /// used by SyntheticCommonAxis.
        /// </summary>
        public long InitialExtentSeconds
        {
            get
            {
                return 48*60*60;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public DataSourceType DataSourceType
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public long ModelForecastLengthSeconds
        {
            get
            {
                return 48*60*60;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public DateRange CurrentExtent
        {
            get
            {
                return new DateRange(new DateTime(2010, 5, 1), new DateTime(2010, 5, 3));
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        /// <summary>
        /// Offset is clamped to 0..12, then the lower bound is 1 + steepness * offset + shift and
        /// the upper bound is that plus one steepness, capped at 100. Example: offset 2, shift 0
        /// gives 16.38 and 24.08; offset 12, shift 0 gives 93.31 and 100.
        /// </summary>
        public void BuildSyntheticData(double offset, double shift)
        {
            const double steepness = 7.6923076923076925;

            if (offset > 12)
            {
                offset = 12;
            }

            if (offset < 0)
            {
                offset = 0;
            }

            var max1 = 1.0 + (steepness * offset) + shift;

            var max2 = max1 + steepness;

            if (max2 > 100)
            {
                max2 = 100;
            }

            // A large shift can push the lower bound above the capped upper one (offset 12, shift
            // 10 gives 103.31 against 100); pulling it down to 100 makes the magnitude zero, so
            // the series is flat.
            if (max1 > max2)
            {
                max1 = max2;
            }

            this._allSeries.Add(BuildSingleSeries(max1, max2, 0, true));
            this._allSeries.Add(BuildSingleSeries(max1, max2, 6, true));
            this._allSeries.Add(BuildSingleSeries(max1, max2, 12, true));
            this._allSeries.Add(BuildSingleSeries(max1, max2, 18, true));
        }

        /// <summary>
        /// Bounds are passed as given; if min is greater than max, the magnitude is negative and
        /// the wave is flipped.
        /// </summary>
        public void BuildSpecificData(double min, double max)
        {
            this._allSeries.Add(BuildSingleSeries(min, max, 0, true));
            this._allSeries.Add(BuildSingleSeries(min, max, 6, true));
            this._allSeries.Add(BuildSingleSeries(min, max, 12, true));
            this._allSeries.Add(BuildSingleSeries(min, max, 18, true));
        }

        /// <summary>
        /// Lower bound 25, upper 75 + shift capped at 100; a shift below -50 puts the upper bound
        /// under the lower one and flips the wave.
        /// </summary>
        public void BuildFullRangeDataSource(double shift = 0.0)
        {
            const double min1 = 25;
            
            var max1 = 75.0 + shift;
            
            if (max1 > 100)
            {
                max1 = 100;
            }

            this._allSeries.Add(BuildSingleSeries(min1, max1, 0, true));
            this._allSeries.Add(BuildSingleSeries(min1, max1, 6, true));
            this._allSeries.Add(BuildSingleSeries(min1, max1, 12, true));
            this._allSeries.Add(BuildSingleSeries(min1, max1, 18, true));
        }

        /// <summary>
        /// Builds 49 points an hour apart from the extent start (1 May 00:00 through 3 May 00:00).
        /// The value is min + (max - min) * (sin + 1) / 2.4, so it spans min to min + 0.833 * (max
        /// - min), never reaching max. With 25 and 75, point 0 (sin 0) gives 25 + 50 * 0.4167 =
        /// 45.83.
        /// </summary>
        private TupleSeries BuildSingleSeries(double min, double max, double shiftPct, bool isForecast)
        {
            
            TupleSeries newSeries = new TupleSeries() { IsForecast = isForecast, CurrentExtent = this.CurrentExtent};

            newSeries.Tuples = new List<Tuple>();

            var currentTime = CurrentExtent.Start;
            var magnitude = (max - min);
            
            for (int i = 0; i < 49; i++)           // 2 days at 60 minute cadence, 49 items inclusive of first and last
            {
                var time = i;
                var dayFrac = time/48.0;

                // ShiftPct scales the frequency rather than the phase: with 0 the wave makes 8
                // cycles over 48 hours (a 6-hour period); with 6 it makes 8 * 1.06 = 8.48 cycles.
                dayFrac = dayFrac + ((time/48.0)*(shiftPct/100.0));

                dayFrac = dayFrac * (2 * Math.PI);

                // Show the wave 8 times
                dayFrac *= 8;

                double m = Math.Sin(dayFrac);

                // Convert values from +-1 (sin) to 0..1/1.2
                var skewFrac= (m + 1.0) / 2.4; 
            
                var cur = min + magnitude * skewFrac;

                Tuple newTuple = new ChartViewer.Components.Tuple();
                
                newTuple.Value = cur;
                newTuple.ValidityTime = currentTime;
                newSeries.Tuples.Add(newTuple);
                currentTime = currentTime.AddHours(1.0);
            }

            return newSeries;
        }
    }   // SyntheticDataSource
}
