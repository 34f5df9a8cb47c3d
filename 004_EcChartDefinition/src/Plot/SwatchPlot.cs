/*
 * Holds the editable settings of a plot that reads one data source key: label, line colour and
 * thickness, segment size and where the validity time sits. Each setting is both an XML attribute
 * and a property-grid entry. The line colour is kept both as a string, which is what gets
 * serialized, and as a WPF Color for the editor, and each setter refreshes the other. BackupData
 * snapshots these settings after the base class saves its own, and Rollback writes them back in
 * the same order so an edit can be undone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Dalveno.EcoConnect.EcoConnectFoundation;
using EcChartDefinition.DataSource;

namespace EcChartDefinition.Plot
{
    [Serializable, XmlRoot(ElementName = "SwatchPlot")]
    public class SwatchPlot : EcChartDefinition.Plot.Plot
    {
        #region data source key

        [System.ComponentModel.Category("Display")]
        [DisplayName("Label")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(6)]
        [XmlAttribute(AttributeName = "Label")]
        public string Label { set; get; }

        /// <summary>
        /// Hidden from the grid; this is the single key that GetDataSourceKeys reports.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "DataSourceKey")]
        public string DataSourceKey { set; get; }

        #endregion

        #region _lineColor

        /// <summary>
        /// Starts as the default white string, matching the starting value of _lineColor, so the
        /// two views agree before any setter runs.
        /// </summary>
        private string _lineColorInString = PlotDefaultValue.WhiteColorInString;

        [Browsable(false)]
        [XmlAttribute(AttributeName = "LineColour")]
        public string LineColour
        {
            get { return _lineColorInString; }
            set
            {
                // The equality checks here and in LineColourInColor stop the two setters from
                // calling each other without end. Each side passes a value on only when it
                // changes, so the exchange ends once the converted value matches the stored one.
                if (_lineColorInString == value)
                {
                    return;
                }
                _lineColorInString = value;
                LineColourInColor = value.ConvertToColor();
            }
        }

        /// <summary>
        /// NonSerialized keeps the Color out of binary serialization, and XmlIgnore on the property
        /// keeps it out of XML. A saved plot therefore carries the colour only through the
        /// LineColour string.
        /// </summary>
        [NonSerialized]
        private System.Windows.Media.Color _lineColor = PlotDefaultValue.WhiteColor;

        [System.ComponentModel.Category("Plot")]
        [DisplayName("Line Colour")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(1)]
        [XmlIgnore]
        public System.Windows.Media.Color LineColourInColor
        {
            get { return _lineColor; }
            set
            {
                if (_lineColor == value)
                {
                    return;
                }
                _lineColor = value;
                LineColour = _lineColor.ConvertToString();
            }
        }

        #endregion 

        [System.ComponentModel.Category("Plot")]
        [DisplayName("Line Thickness")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(3)]
        [XmlAttribute(AttributeName = "LineThickness")]
        public long LineThickness { set; get; }

        /// <summary>
        /// A runtime object that is excluded from both XML and the grid; only DataSourceKey is
        /// persisted.
        /// </summary>
        [Browsable(false)]
        [System.ComponentModel.Category("Developer Settings")]
        [DisplayName("Data Source Key")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(1)]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.ExpandableObject]
        [XmlIgnore]
        public MintakaDataSource DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        [NonSerialized]
        private MintakaDataSource _dataSource;

        [System.ComponentModel.Category("Plot")]
        [DisplayName("Validity Time Location")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(5)]
        [XmlAttribute(AttributeName = "ValidityTimePoint")]
        public Resources.ValidityTimePointType ValidityTimePoint { set; get; } =
            Resources.ValidityTimePointType.Mid;

        [System.ComponentModel.Category("Plot")]
        [DisplayName("Segment Height")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(6)]
        [XmlAttribute(AttributeName = "SegmentHeight")]
        public long SegmentHeight { set; get; } = 30;

        /// <summary>
        /// The default of 3600 seconds makes each segment one hour wide.
        /// </summary>
        [System.ComponentModel.Category("Plot")]
        [DisplayName("Segment Width (seconds)")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(4)]
        [XmlAttribute(AttributeName = "SegmentWidthSeconds")]
        public long SegmentWidthSeconds { set; get; } = 3600;

        /// <summary>
        /// Returns a list of exactly one entry, even when DataSourceKey is null.
        /// </summary>
        public override List<string> GetDataSourceKeys()
        {
            return new List<string>() { DataSourceKey };
        }

        /// <summary>
        /// Snapshot fields written by BackupData and read by Rollback. Until BackupData runs they
        /// hold the type defaults: a null label, an all-zero colour, zero numbers and the enum's
        /// zero value.
        /// </summary>
        private string? _labelStringBackup;
        private System.Windows.Media.Color _lineColorBackup;
        private long _lineThicknessBackup;
        private Resources.ValidityTimePointType _validityTimePointBackup;
        private long _segmentHeightBackup;
        private long _segmentWidthSecondsBackup;

        /// <summary>
        /// The base state is saved first. DataSourceKey and DataSource are not part of the
        /// snapshot, so Rollback leaves them unchanged.
        /// </summary>
        public override void BackupData()
        {
            base.BackupData();
            _labelStringBackup = Label;
            _lineColorBackup = LineColourInColor;
            _lineThicknessBackup = LineThickness;
            _segmentHeightBackup = SegmentHeight;
            _segmentWidthSecondsBackup = SegmentWidthSeconds;
            _validityTimePointBackup = ValidityTimePoint;
        }

        public override void Rollback()
        {
            base.Rollback();
            Label = _labelStringBackup;
            // Restoring through LineColourInColor rather than the field also updates the
            // LineColour string through the setter pair.
            LineColourInColor = _lineColorBackup;
            LineThickness = _lineThicknessBackup;
            SegmentHeight = _segmentHeightBackup;
            SegmentWidthSeconds = _segmentWidthSecondsBackup;
            ValidityTimePoint = _validityTimePointBackup;
        }
    }
}
