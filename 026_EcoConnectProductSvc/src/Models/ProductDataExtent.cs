using System;
using System.Runtime.Serialization;

namespace EcoConnectProductSvc.Models
{
    /// <summary>
    /// the data and ingestion extent of a product within the ecosystem
    /// </summary>
    [DataContract]
    public class ProductDataExtent
    {
        [DataMember(Name = "id")]
        public long ProductId { get; set; }

        /// <summary>
        /// End of the time extent that has data available
        /// </summary>
        [DataMember(Name = "endTime")]
        public DateTime? DataEnd { get; set; }

        /// <summary>
        /// Start of the time extent that has data available
        /// </summary>
        [DataMember(Name = "startTime")]
        public DateTime? DataStart { get; set; }

        /// <summary>
        /// Analysis time for the most recent forecast  (might not have complete data)
        /// </summary>
        [DataMember(Name = "latestAnalysis")]
        public DateTime? LatestAnalysis { get; set; }

        /// <summary>
        ///  Forecast period of the first forecast after the most recent complete analysis
        /// </summary>
        [DataMember(Name = "currentForecast")]
        public DateTime? LatestForecastStart { get; set; }

        /// <summary>
        /// time of the most recent data ingestion
        /// </summary>
        [DataMember(Name = "lastIngestion")]
        public DateTime? LatestIngestion { get; set; }
    }
}
