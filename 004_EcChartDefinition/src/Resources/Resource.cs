/*
 * Base for keyed chart resources; XmlInclude lets FontStyle appear wherever Resource is declared.
 */
using System;
using System.Xml.Serialization;

namespace EcChartDefinition.Resources
{
    [XmlInclude(typeof(FontStyle))]
    [Serializable, XmlRoot(ElementName = "Resource")]
    public class Resource
    {
        [XmlAttribute(AttributeName = "Key")]
        public string Key { get; set; }
    }
}
