/*
 * Holds one forecast run: its analysis time and forecast period, serialized under short wire
 * names.
 */
using System;
using System.Runtime.Serialization;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    [Serializable]
    [DataContract]
    public class ForecastInstance
    {
        [DataMember(Name = "forecastId")]
        public long ForecastId { get; set; }

        [DataMember(Name = "productClass")]
        public string ProductClass { get; set; }

        /// <summary>
        /// Has no DataMember, so DataContract serialization neither writes nor reads this value.
        /// </summary>
        public long ProductId { get; set; }

        [DataMember(Name = "analysisTime")]
        public DateTime AnalysisTime { get; set; }

        [DataMember(Name = "startTime")]
        public DateTime ForecastPeriodStartTime { get; set; }

        [DataMember(Name = "endTime")]
        public DateTime ForecastPeriodEndTime { get; set; }

        /// <summary>
        /// Converted to local time first, where an Unspecified kind is treated as UTC; the day and
        /// month names and the AM/PM marker follow the current culture.
        /// </summary>
        public string AnalysisTimeInString => AnalysisTime.ToLocalTime().ToString("dddd, d MMMM yyyy h:mm:ss tt");

        public override string ToString()
        {
            return AnalysisTimeInString;
        }
    }
}
