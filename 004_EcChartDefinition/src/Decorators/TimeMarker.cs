/*
 * Describes a marker at a single point in time, given by Value, with a label and line settings
 * added to TemporalMarker's font settings.
 */
using System;
using System.Xml.Serialization;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Decorators
{
    [Serializable]
    [XmlRoot(ElementName = "TimeMarker")]
    public class TimeMarker : TemporalMarker
    {
        [XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }

        [XmlAttribute(AttributeName = "LineThickness")]
        public long LineThickness { get; set; }

        [XmlAttribute(AttributeName = "LineColour")]
        public string LineColour { get; set; } = "#FFFFFFFF";

        [XmlAttribute(AttributeName = "LineType")]
        public LineStyleType LineType { get; set; }

        /// <summary>
        /// XmlSerializer writes DateTime in xsd:dateTime form; an unset Value serialises as
        /// DateTime.MinValue.
        /// </summary>
        [XmlAttribute(AttributeName = "Value")]
        public DateTime Value { get; set; }
    }
}
