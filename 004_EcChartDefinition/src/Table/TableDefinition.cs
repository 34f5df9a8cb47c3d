/*
 * Holds the chart's table settings: whether to build a default table, whether to show every
 * series, whether single-series data repeats, the timestamp column format, and the ordered column
 * definitions.
 */
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using EcChartDefinition.Arguments;

namespace EcChartDefinition.Table
{
    [Serializable, XmlRoot(ElementName = "TableDefinition")]
    public class TableDefinition
    {
        #region CS

        [XmlAttribute(AttributeName = "CreateDefault")]
        public bool CreateDefault { get; set; } = true;

        [XmlAttribute(AttributeName = "ShowAllSeries")]
        public bool ShowAllSeries { get; set; }

        [XmlAttribute(AttributeName = "RepeatSingleSeriesData")]
        public bool RepeatSingleSeriesData { get; set; }

        /// <summary>
        /// A .NET custom date format: two-digit day, abbreviated month name, four-digit year, then
        /// 24-hour hour and minute; MMM gives a month abbreviation that depends on culture.
        /// </summary>
        [XmlAttribute(AttributeName = "TimestampColumnFormat")]
        public string TimestampColumnFormat { get; set; } = "dd-MMM-yyyy HH:mm";

        [XmlArray("TableColDefList")]
        [XmlArrayItem("TableColDef", Type = typeof(TableColDef))]
        public List<TableColDef> TableColDefs { get; set; } = new List<TableColDef>();

        #endregion
    }
}
