/*
 * Describes one column of the chart's table: which data source feeds it, its header text, whether
 * units are shown, an accumulation flag, a number format and a unit. Only DataSourceKey and
 * ColumnHeader raise change notifications; the other properties are plain auto-properties.
 */
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using System;
using System.Xml.Serialization;

namespace EcChartDefinition.Table
{
    [Serializable, XmlRoot(ElementName = "TableColDef")]
    public class TableColDef : NotifyPropertyChanged
    {
        private string _header;
        private string _dataSourceKey;

        #region CS

        [System.ComponentModel.DisplayName("DataSource Key"), XmlAttribute(AttributeName = "DataSourceKey")]
        public string DataSourceKey
        {
            get => _dataSourceKey;
            set
            {
                // Null or empty values are dropped, so a key cannot be cleared through this setter
                // once set, and a missing XML attribute leaves it null.
                if (string.IsNullOrEmpty(value) || _dataSourceKey == value) return;
                _dataSourceKey = value;
                OnPropertyChanged();
            }
        }

        [System.ComponentModel.DisplayName("Column Header"), XmlAttribute(AttributeName = "ColumnHeader")]
        public string ColumnHeader
        {
            get => _header;
            set
            {
                // Whitespace-only text is also rejected; for example, "  " keeps the previous
                // header.
                if (string.IsNullOrWhiteSpace(value) || _header == value) return;
                _header = value;
                OnPropertyChanged();
            }
        }

        [System.ComponentModel.DisplayName("Show Units"), XmlAttribute(AttributeName = "ShowUnitsInHeader")]
        public bool ShowUnitsInHeader { get; set; } = true;

        [System.ComponentModel.DisplayName("Is Accumulating"), XmlAttribute(AttributeName = "IsAccumulating")]
        public bool IsAccumulating { get; set; }

        [System.ComponentModel.DisplayName("Format"), XmlAttribute(AttributeName = "ValueFormat")]
        public string ValueFormat { get; set; } = "0.00";

        [System.ComponentModel.DisplayName("Unit"), XmlAttribute(AttributeName = "DisplayUnit")]
        public string DisplayUnit { get; set; } = "";

        public override string ToString()
        {
            // Returns null if no header was ever accepted.
            return ColumnHeader;
        }
        #endregion
    }
}
