/*
 * Describes a forecast model: its identity and text, plus spatial resolution, temporal resolution
 * and forecast length. Each of the last three is a numeric value paired with the name of its
 * measure.
 */
using System.Runtime.Serialization;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    [DataContract(Name = "forecastModel")]
    public class ForecastModel
    {
        [DataMember(Name = "id")]
        public long Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// The property name says SpatialRes while the wire name is spatialMeasureName; the
        /// temporal and spatial values below have the same mismatch.
        /// </summary>
        [DataMember(Name = "spatialMeasureName")]
        public string SpatialResMeasureName { get; set; }

        [DataMember(Name = "temporalMeasureName")]
        public string TemporalResMeasureName { get; set; }

        [DataMember(Name = "forecastLengthMeasureName")]
        public string ForecastLengthMeasureName { get; set; }

        [DataMember(Name = "forecastLengthValue")]
        public double ForecastLengthValue { get; set; }

        [DataMember(Name = "temporalValue")]
        public double TemporalResValue { get; set; }

        [DataMember(Name = "spatialValue")]
        public double SpatialResValue { get; set; }
    }
}
