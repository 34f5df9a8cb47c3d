/*
 * Describes a common X axis as XML attributes. It holds an axis type, the data source keys for its
 * start and end, a day-and-month window, year and month ignore flags, text time margins and an
 * hour offset. It adds no backup logic, so the BackupData and Rollback it inherits from BasicAxis
 * cover only the font and base values.
 */
using System;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Axis
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "CommonXAxis")]
    public class CommonXAxis : BasicAxis
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Type")]
        public CommonAxisType Type { get; set; }

        /// <summary>
        /// The default is the literal text "{null}" rather than a null reference, so the attribute
        /// is always present in saved XML.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "StartInitialisingDataSourceKey")]
        public string StartInitialisingDataSourceKey { get; set; } = "{null}";

        [System.Xml.Serialization.XmlAttribute(AttributeName = "EndInitialisingDataSourceKey")]
        public string EndInitialisingDataSourceKey { get; set; } = "{null}";

        [System.Xml.Serialization.XmlAttribute(AttributeName = "AllowInteraction")]
        public bool AllowInteraction { get; set; } = true;

        /// <summary>
        /// The defaults of day 1, month 1 to day 31, month 12 span a whole calendar year; none of
        /// the four values is range-checked here.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "StartDay")]
        public int StartDay { get; set; } = 1;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "StartMonth")]
        public int StartMonth { get; set; } = 1;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "EndDay")]
        public int EndDay { get; set; } = 31;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "EndMonth")]
        public int EndMonth { get; set; } = 12;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "IgnoreYear")]
        public bool IgnoreYear { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "IgnoreMonth")]
        public bool IgnoreMonth { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "TimeMarginStart")]
        public string TimeMarginStart { get; set; } = "0:0:0";

        [System.Xml.Serialization.XmlAttribute(AttributeName = "TimeMarginEnd")]
        public string TimeMarginEnd { get; set; } = "0:0:0";

        [System.Xml.Serialization.XmlAttribute(AttributeName = "OffsetInHours")]
        public int OffsetInHours
        {
            get;
            set;
        }
    }
}
