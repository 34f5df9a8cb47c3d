/*
 * Defines the contract for a chart data source. A source has an identity and a kind (observation,
 * forecast or derived), a current and an initial extent, and the time series it can supply for a
 * requested date range. New series come in through MergeData, and DataUpdated lets listeners know
 * the data changed. The contract also covers database and display units and a group of climatology
 * sampling settings. IDerivedDataSource is a separate interface, so a derived source implements it
 * alongside IDataSource to receive range updates.
 */
using System;
using System.Collections.Generic;

namespace ChartViewer.Components
{
    public enum DataSourceType
    {
        Observation,
        Forecast,
        Derived
    }
    
    public interface IDataSource
    {
        /// <summary>
        /// Manager has a setter, so the object that owns the source can attach a DataSourcesManager
        /// to it.
        /// </summary>
        DataSourcesManager Manager { get; set; }
        string DataSourceKey { get; }
        long ProductId { get; }
        string ExternalProductId { get; }
        string ShortName { get; }
        long InitialExtentSeconds { get; }
        DataSourceType DataSourceType { get; }
        long ModelForecastLengthSeconds { get; }
        /// <summary>
        /// CurrentExtent can be set from outside, while InitialDefaultExtentLocal and
        /// GetDataSourceAvailabilityExtent only report ranges.
        /// </summary>
        DateRange CurrentExtent { get; set; }

        List<TupleSeries> AllDataSeries { get; }

        TupleSeries GetPrimaryDataSeries(DateRange extent);
        List<TupleSeries> GetAllDataSeriesForExtent(DateRange extent);
        /// <summary>
        /// Unlike the list-returning method above, this one returns a single series for the extent.
        /// </summary>
        TupleSeries GetAllDataSeriesWithMeanValue(DateRange extent);

        void MergeData(List<TupleSeries> newData);
        event EventHandler DataUpdated;
        CommonElements.UnitOfMeasure.Unit.IUnit DatabaseUnitOfMeasure { get; }
        /// <summary>
        /// The database unit is read-only but the display unit can be set, so an implementation may
        /// convert values between the two.
        /// </summary>
        CommonElements.UnitOfMeasure.Unit.IUnit DisplayUnitOfMeasure { get; set; }
        bool IsFixedExtent { get; }
        DateRange InitialDefaultExtentLocal { get; }
        DateRange GetDataSourceAvailabilityExtent();

        DateTime GetDefaultStart();
        DateTime GetDefaultEnd();

        //Climatology specific 
        bool ShowExtendedData { get; set; }
        bool SampleOnHours { get; }
        bool SampleOnMins { get; }
        bool SampleUtc { get; }
        long HoursSampleVal { get; }
        long MinsSampleVal { get; }
        bool ShiftClimatologySample { get; }
        DateTime SampleStartDateUtc { get; }
        bool ShiftClimatologySampleYear { get; }
        bool UseAnalysisTime { get; set; }
        DateTime RequestedAnalysisTime { get; set; }
        bool ClimatologyNeedYearCalc { get; set; }
        string ClimatologyYearOffset { get; set; }

    }

    /// <summary>
    /// This interface does not inherit IDataSource; it only adds UpdateRange for sources whose
    /// values depend on a date range.
    /// </summary>
    public interface IDerivedDataSource
    {
        void UpdateRange(DateRange dateRange);
    }
}
