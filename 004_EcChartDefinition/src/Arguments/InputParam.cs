/*
 * One input parameter of a visualisation template, read and written by XmlSerializer as attributes
 * of an InputParam element.
 */
using System;
using System.Xml.Serialization;

namespace EcChartDefinition.Arguments
{
    [Serializable, XmlRoot(ElementName = "InputParam")]
    public class InputParam
    {
        [XmlAttribute(AttributeName = "Key")]
        public string Key { get; set; }

        // "{null}" stands for no default
        [XmlAttribute(AttributeName = "Default")]
        public string Default { get; set; }

        [XmlAttribute(AttributeName = "Optional")]
        public bool Optional { get; set; }

        /// <summary>
        /// A missing Type attribute reads as Simple, the zero value, and a missing Optional
        /// attribute reads as false.
        /// </summary>
        [XmlAttribute(AttributeName = "Type")]
        public ParameterType Type { get; set; }
    }

    public enum ParameterType
    {
        Simple,
        Composite
    }
}
