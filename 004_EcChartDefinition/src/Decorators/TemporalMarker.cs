/*
 * Holds the font settings shared by NowMarker, TimeMarker and IntervalMarker, which derive from it
 * and add their own label and line attributes. It declares the same font members as ChartHeader
 * and PlotKey but does not implement FontProperties.
 */
using System;
using System.Xml.Serialization;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Decorators
{
    [Serializable]
    [XmlRoot(ElementName = "TemporalMarker")]
    public class TemporalMarker : ChartVisual
    {
        [XmlAttribute(AttributeName = "FontStyleKey")]
        public string FontStyleKey { get; set; } = "";

        [XmlAttribute(AttributeName = "FontName")]
        public string FontName { get; set; } = "Segoe UI";

        [XmlAttribute(AttributeName = "FontSize")]
        public long FontSize { get; set; } = 11;

        [XmlAttribute(AttributeName = "FontColour")]
        public string FontColour { get; set; } = "#FFFFFFFF";

        [XmlAttribute(AttributeName = "FontWeight")]
        public FontWeightType FontWeight { get; set; }

        [XmlAttribute(AttributeName = "FontDirection")]
        public FontDirectionType FontDirection { get; set; }
    }
}
