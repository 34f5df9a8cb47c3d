/*
 * Data contracts for time series product data: ProductData adds a list of Data forecasts to the
 * summary fields it inherits, and each Data holds a forecast's times and a list of
 * ProductTupleData values. Every DateTime setter converts its input with ToLocalTime before
 * storing it, so values read back are in the host's local time zone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    /// <summary>
    /// Product info within a specific timespan
    /// </summary>
    [DataContract(Name = "productData")]
    public class ProductData : ProductSummaryBasicData
    {
        [DataMember(Name = "data")]
        public List<Data> Data { get; set; }
    }

    /// <summary>
    /// forecast and analysis times for the data in the tuple
    /// </summary>
    public class Data
    {
        private DateTime _analysisTime;
        private DateTime _startTime;
        private DateTime _endTime;

        [DataMember(Name = "forecastId")]
        public long ForecastId { get; set; }

        [DataMember(Name = "analysisTime")]
        public DateTime AnalysisTime
        {
            get => _analysisTime;
            // ToLocalTime leaves a Local value unchanged and treats an Unspecified value as UTC,
            // so an Unspecified 12:00 is stored as 13:00 on a UTC+1 host.
            set { _analysisTime = value.ToLocalTime(); }
        }

        [DataMember(Name = "forecastPeriodStart")]
        public DateTime StartTime
        {
            get => _startTime;
            set { _startTime = value.ToLocalTime(); }
        }

        [DataMember(Name = "forecastPeriodEnd")]
        public DateTime EndTime
        {
            get => _endTime;
            set { _endTime = value.ToLocalTime(); }
        }

        [DataMember(Name = "tuples")]
        public List<ProductTupleData> Tuples { get; set; }
    }

    [DataContract(Name = "tupleData")]
    public class ProductTupleData
    {
        private DateTime _validityTime;

        [DataMember(Name = "validityTime")]
        public DateTime ValidityTime
        {
            get => _validityTime;
            set { _validityTime = value.ToLocalTime(); }
        }

        [DataMember(Name = "value")]
        public double DataValue { get; set; }
    }
}
