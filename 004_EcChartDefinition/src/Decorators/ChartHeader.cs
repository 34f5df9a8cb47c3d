/*
 * Carries the XML-serialised appearance of a chart header: font, margin, caption text and
 * alignment, each written as an attribute of a ChartHeader element.
 */
using EcChartDefinition.Resources;
using System;
using System.Xml.Serialization;

namespace EcChartDefinition.Decorators
{
    [Serializable]
    [XmlRoot(ElementName = "ChartHeader")]
    public class ChartHeader : ChartVisual, FontProperties, Alignable
    {
        [XmlAttribute(AttributeName = "FontName")]
        public string FontName { get; set; } = "Segoe UI";

        [XmlAttribute(AttributeName = "FontSize")]
        public long FontSize { get; set; } = 11;

        [XmlAttribute(AttributeName = "FontColour")]
        public string FontColour { get; set; } = "#FFFFFFFF";

        [XmlAttribute(AttributeName = "FontWeight")]
        public FontWeightType FontWeight { get; set; }

        /// <summary>
        /// The default is the literal text "{null}", not a null reference, so XmlSerializer still
        /// writes the attribute; Caption has the same default.
        /// </summary>
        [XmlAttribute(AttributeName = "FontStyleKey")]
        public string FontStyleKey { get; set; } = "{null}";

        [XmlAttribute(AttributeName = "Margin")]
        public string Margin { get; set; } = "0,0,0,0";

        [XmlAttribute(AttributeName = "Caption")]
        public string Caption { get; set; } = "{null}";

        [XmlAttribute(AttributeName = "HAlignment")]
        public HAlignmentType HAlignment { get; set; } = HAlignmentType.Center;

        /// <summary>
        /// Unlike HAlignment, which starts at Center, this has no initializer and starts at the
        /// enum's zero value.
        /// </summary>
        [XmlAttribute(AttributeName = "VAlignment")]
        public VAlignmentType VAlignment { get; set; }
    }
}
