/*
 * A named font resource: FontStyle takes its Key from Resource and adds font name, size, weight,
 * colour and horizontal and vertical alignment, each written as an XML attribute and given a
 * default when the attribute is absent.
 */
using System;
using System.Xml.Serialization;

namespace EcChartDefinition.Resources
{
    [Serializable, XmlRoot(ElementName = "FontStyle")]
    public class FontStyle : Resource, FontProperties, Alignable
    {
        [XmlAttribute(AttributeName = "FontName")]
        public string FontName { get; set; } = "Segoe UI";

        [XmlAttribute(AttributeName = "FontSize")]
        public long FontSize { get; set; } = 11;

        [XmlAttribute(AttributeName = "FontWeight")]
        public FontWeightType FontWeight { get; set; }

        [XmlAttribute(AttributeName = "FontColour")]
        public string FontColour { get; set; } = "#FFFFFFFF";

        /// <summary>
        /// Both alignments default to Center.
        /// </summary>
        [XmlAttribute(AttributeName = "HAlignment")]
        public HAlignmentType HAlignment { get; set; } = HAlignmentType.Center;

        [XmlAttribute(AttributeName = "VAlignment")]
        public VAlignmentType VAlignment { get; set; } = VAlignmentType.Center;
    }
}
