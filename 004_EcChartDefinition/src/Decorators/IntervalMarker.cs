/*
 * Describes a marker spanning a date range from MinValue to MaxValue, adding a label, line
 * settings and a shade colour to the font settings inherited from TemporalMarker.
 */
using System;
using System.Xml.Serialization;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Decorators
{
    [Serializable]
    [XmlRoot(ElementName = "IntervalMarker")]
    public class IntervalMarker : TemporalMarker
    {
        [XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }

        [XmlAttribute(AttributeName = "LineThickness")]
        public long LineThickness { get; set; }

        [XmlAttribute(AttributeName = "LineColour")]
        public string LineColour { get; set; } = "#FFFFFFFF";

        [XmlAttribute(AttributeName = "LineType")]
        public LineStyleType LineType { get; set; }

        [XmlAttribute(AttributeName = "MinValue")]
        public DateTime MinValue { get; set; }

        [XmlAttribute(AttributeName = "MaxValue")]
        public DateTime MaxValue { get; set; }

        /// <summary>
        /// In #AARRGGBB form the leading 33 byte is the alpha, so the default shade is translucent,
        /// unlike the fully opaque line default.
        /// </summary>
        [XmlAttribute(AttributeName = "ShadeColour")]
        public string ShadeColour { get; set; } = "#33FFFFFF";
    }
}
