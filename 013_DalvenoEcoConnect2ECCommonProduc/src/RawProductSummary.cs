/*
 * A product summary whose forecast fields are plain serialized auto-properties with no change
 * notifications.
 */
using System;
using System.Runtime.Serialization;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    [DataContract(Name = "product")]
    public class RawProductSummary : ProductSummary
    {
        [DataMember(Name = "lastAnalysisDate")]
        public DateTime? LastAnalysis { get; set; }

        [DataMember(Name = "latestForecastStart")]
        public DateTime? LatestForecastStart { get; set; }

        /// <summary>
        /// Nullable here, unlike the model id on ForecastProductSummary.
        /// </summary>
        [DataMember(Name = "forecastModelId")]
        public long? ForecastModelId { get; set; }
    }
}
