/*
 * Stores a Mintaka product source whose viewport start and end each carry a DateTime, a
 * RelativeOrAbsoluteDateType flag, reference text and an offset in seconds. Every property is a
 * plain auto-property written as an XML attribute. There are no Specified gates, grid attributes
 * or setter logic, so values are saved exactly as held and this class does not interpret them.
 */
using System;
using EcChartDefinition.Resources;

namespace EcChartDefinition.DataSource
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "MintakaTimeRelativeDataSource")]
    public class MintakaTimeRelativeDataSource : ChartDataSource
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ProductId")]
        public long ProductId
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Source")]
        public string Source
        {
            get;
            set;
        } = "Default";

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ExternalProductId")]
        public string ExternalProductId
        {
            get;
            set;
        } = "";

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportStartDate")]
        public DateTime ViewportStartDate
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to Absolute, with an empty reference and a zero offset; the end-date group
        /// below has the same defaults.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportStartDateType")]
        public RelativeOrAbsoluteDateType ViewportStartDateType
        {
            get;
            set;
        } = RelativeOrAbsoluteDateType.Absolute;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportStartDateReference")]
        public string ViewportStartDateReference
        {
            get;
            set;
        } = "";

        /// <summary>
        /// Whole seconds held in a long; no range check is made here.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportStartDateOffsetSeconds")]
        public long ViewportStartDateOffsetSeconds
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportEndDate")]
        public DateTime ViewportEndDate
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportEndDateType")]
        public RelativeOrAbsoluteDateType ViewportEndDateType
        {
            get;
            set;
        } = RelativeOrAbsoluteDateType.Absolute;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportEndDateReference")]
        public string ViewportEndDateReference
        {
            get;
            set;
        } = "";

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ViewportEndDateOffsetSeconds")]
        public long ViewportEndDateOffsetSeconds
        {
            get;
            set;
        }
    }
}
