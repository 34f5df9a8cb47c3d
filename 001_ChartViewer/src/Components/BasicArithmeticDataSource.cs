/*
 * Combines two other data sources point by point with one arithmetic operator to produce derived
 * series. UpdateRange pulls the series for a date range from DataSource1 and DataSource2. When
 * both sources are of the same type, it builds forecast series matched on analysis time, or a
 * single observation series matched on validity time. Results build up in AllDataSeries across
 * calls, and pairs already present are skipped, so repeated updates only add what is new. Callers
 * read the results through GetPrimaryDataSeries and GetAllDataSeriesForExtent.
 */
using EcChartDefinition.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonElements.UnitOfMeasure.Unit;

namespace ChartViewer.Components
{
	
	public class BasicArithmeticDataSource : IDataSource, IDerivedDataSource
	{
		public DataSourcesManager Manager { get; set; }

		#region Unused Base class IDataSource properties

		public long ProductId => 0;
		public string ExternalProductId => "";
		public string ShortName => "";
		public long InitialExtentSeconds => 0;
		public DataSourceType DataSourceType => DataSourceType.Derived;
		public long ModelForecastLengthSeconds => 0;

		public event EventHandler DataUpdated;
	
		#endregion


		/// <summary>
		/// Holds every derived series; this class only adds to it, so its contents grow with each
		/// UpdateRange call.
		/// </summary>
		public List<TupleSeries> AllDataSeries { get; } = new List<TupleSeries>();

		public IUnit DatabaseUnitOfMeasure { get; set; }
		public IUnit DisplayUnitOfMeasure { get; set; }

		public bool IsFixedExtent { get; set; }

		/// <summary>
		/// Date range of data available (from database / general query)
		/// NOT client side calculated timeextent.
		/// </summary>
		public DateRange InitialDefaultExtentLocal { get; set; }

		/// <summary>
		///  Should a sample be taken?  
		/// </summary>
		public bool SampleOnHours { get; set; }

		public bool SampleOnMins { get; set; }
		public bool SampleUtc { get; set; }

		/// <summary>
		/// How many hours into the model should we sample?
		/// </summary>
		public long HoursSampleVal { get; set; }

		public long MinsSampleVal { get; set; }

		/// <summary>
		/// Should the climatology time sampling be shifted by 1 day.
		/// </summary>
		public bool ShiftClimatologySample { get; set; }


		/// <summary>
		/// Date of observations calculation.
		/// </summary>
		public DateTime SampleStartDateUtc { get; set; }

		// Additional data for climatology forecasts which 
		// have different start time being the beginning of the year.
		public bool ShiftClimatologySampleYear { get; set; }
		public bool ClimatologyNeedYearCalc { get; set; }
		public string ClimatologyYearOffset { get; set; }
		public string DataSourceKey { get; set; }

		/// <summary>
		/// Date range of the python response.
		/// </summary>
		public DateRange CurrentExtent { get; set; }

		/// <summary>
		/// DataSource1 is the left operand and DataSource2 the right, which matters for subtraction
		/// and division; DataSource1 also supplies the default start and end.
		/// </summary>
		public IDataSource DataSource1 { get; set; }
		public IDataSource DataSource2 { get; set; }

		/// <summary>
		/// Arithmetic operator
		/// </summary>
		public ArithemeticOpType ArithmeticOp { get; set; }


		public bool UseAnalysisTime { get; set; }

		public DateTime RequestedAnalysisTime { get; set; }

		public bool ShowExtendedData { get; set; }

		public void UpdateRange(DateRange dateRange)
		{
			// Nothing is calculated when an operand is missing or the types differ; for example, a
			// forecast paired with an observation leaves AllDataSeries unchanged.
			if (DataSource1 == null || DataSource2 == null)
				return;
			if (DataSource1.DataSourceType != DataSource2.DataSourceType)
				return;

			var src1=DataSource1.GetAllDataSeriesForExtent(dateRange);
			var src2 = DataSource2.GetAllDataSeriesForExtent(dateRange);

			switch (DataSource1.DataSourceType)
			{
				case DataSourceType.Forecast:
					UpdateDerivedForecast(src1, src2);
					break;
				case DataSourceType.Observation:
					// Only the first series of each observation source is combined.
					if (src1.Count > 0 && src2.Count > 0)
						UpdateDerivedObservation(src1[0], src2[0]);
					break;
				default:
					return;
			}
		}

		private void UpdateDerivedObservation(TupleSeries src1, TupleSeries src2)
		{
			// Creates the single calculated observation series the first time it is needed.
			if (AllDataSeries.Count == 0 || AllDataSeries[0] == null)
				AllDataSeries.Add(new TupleSeries() { DataSource = this });

			var calc = AllDataSeries[0];

			foreach (var t1 in src1.Tuples)
			{
				// Validity times already calculated are skipped, so updating an overlapping range
				// adds no duplicates and keeps existing points as they are.
				if (!calc.Tuples.Any(p => p.ValidityTime == t1.ValidityTime))
				{
					var t2 = src2.Tuples.FirstOrDefault(p => p.ValidityTime == t1.ValidityTime);

					if (t2 != null)
						calc.Tuples.Add(BuildDerivedTuple(t1, t2));
				}
			}

			// New points are appended after existing ones, so sorting restores time order, for
			// example after a range earlier than the one already loaded.
			calc.Tuples.Sort((x, y) => x.ValidityTime.CompareTo(y.ValidityTime));
		}

		/// <summary>
		/// Applies ArithmeticOp to the two values, keeping the validity time of t1; any other
		/// operator leaves Value unassigned.
		/// </summary>
		Tuple BuildDerivedTuple(Tuple t1, Tuple t2)
		{
			var t = new Tuple()
			{ ValidityTime = t1.ValidityTime };

			if (ArithmeticOp == ArithemeticOpType.Addition)
				t.Value = t1.Value + t2.Value;

			else if (ArithmeticOp == ArithemeticOpType.Subtraction)
				t.Value = t1.Value - t2.Value;

			else if (ArithmeticOp == ArithemeticOpType.Multiplication)
				t.Value = t1.Value * t2.Value;

			else if (ArithmeticOp == ArithemeticOpType.Division)
			{
				// A zero divisor yields NaN instead of a division, so 5 / 0 gives NaN.
				if (!t2.Value.Equals(0))
					t.Value = t1.Value / t2.Value;

				else if (t2.Value.Equals(0))
					t.Value = double.NaN;
			}

			return t;
		}

		private void UpdateDerivedForecast(List<TupleSeries> src1, List<TupleSeries> src2)
		{
			foreach (var s1 in src1)
			{
				// A forecast series is built only for analysis times not yet in AllDataSeries and
				// present in both sources, matched to the exact tick.
				if (!AllDataSeries.Any(p => p.AnalysisTime.Ticks == s1.AnalysisTime.Ticks))
				{
					var s2 = src2.FirstOrDefault(p => p.AnalysisTime.Ticks == s1.AnalysisTime.Ticks);
					if (s2 != null)
					{
						var s = BuildDerivedForecastSeries(s1, s2);
						AllDataSeries.Add(s);
					}
				}
			}
		}

		private TupleSeries BuildDerivedForecastSeries(TupleSeries tupleSeries1, TupleSeries tupleSeries2)
		{
			var series = new TupleSeries();
			series.SeriesId = tupleSeries1.SeriesId;
			series.AnalysisTime = tupleSeries1.AnalysisTime;
			series.IsForecast = true;
			series.DataSource = this;
			// The extent is copied from the first series and is what GetAllDataSeriesForExtent
			// filters on.
			series.CurrentExtent = new DateRange(tupleSeries1.CurrentExtent.Start, tupleSeries1.CurrentExtent.End);

			foreach (var t1 in tupleSeries1.Tuples)
			{
				// Validity times missing from the second series are dropped, so the result keeps
				// the first series' order.
				var t2 = tupleSeries2.Tuples.FirstOrDefault(p => p.ValidityTime.Ticks == t1.ValidityTime.Ticks);
				if (t2 != null)
				{
					var t = BuildDerivedTuple(t1, t2);
					series.Tuples.Add(t);
				}
			}
			return series;
		}



		#region IDataSource members

		public DateRange GetDataSourceAvailabilityExtent()
		{
			return null;
		}

		public void MergeData(List<TupleSeries> newData)
		{

		}

		/// <summary>
		/// Falls back to DateTime.MinValue when DataSource1 is not set.
		/// </summary>
		public DateTime GetDefaultStart() => DataSource1?.GetDefaultStart() ?? DateTime.MinValue;
		public DateTime GetDefaultEnd() => DataSource1?.GetDefaultEnd() ?? DateTime.MinValue;

		/// <summary>
		/// Not sure if this method is necessary for the derived/arithmetic instance? 
		/// </summary>
		public TupleSeries GetPrimaryDataSeries(DateRange extent)
		{

			// With no data, returns an empty series with SeriesId 0 instead of null.
			if (AllDataSeries.Count == 0)
				return new TupleSeries
				{
					SeriesId = 0,
					Tuples = new List<Tuple>()
				};

			if (AllDataSeries.Count == 1)
				return AllDataSeries[0];

			// Picks the latest analysis time; on equal ticks the comparison keeps the later entry
			// in the list.
			return AllDataSeries.Aggregate((i1, i2) => i1.AnalysisTime.Ticks > i2.AnalysisTime.Ticks ? i1 : i2);
		}

		/// <summary>
		/// Returns all data series that overlap the requested extent.
		/// </summary>
		public List<TupleSeries> GetAllDataSeriesForExtent(DateRange extent)
		{
			// Overlap test with inclusive ends: a series ending exactly at extent.Start is still
			// included.
			return AllDataSeries.Where(p =>
			p.CurrentExtent.End.Ticks >= extent.Start.Ticks &&
			p.CurrentExtent.Start.Ticks <= extent.End.Ticks).ToList();
		}

		public TupleSeries GetAllDataSeriesWithMeanValue(DateRange extent)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
