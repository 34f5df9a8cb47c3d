/*
 * Holds the settings of a vertical bar plot on top of the single-numeric plot base: fill colour,
 * bar width, plot shift, bar padding, validity time position and an optional accumulation
 * interval. The fill colour uses a linked string and Color setter pair, and the string is what
 * reaches XML. Three flags, ShowAllSeries, IsAccumulationProduct and ShowAccumulationInterval,
 * switch the grid visibility of the accumulation settings at run time through SetAttribute.
 * RefreshProperties.All on these flags makes the grid reload its entries after a change.
 * BackupData and Rollback save and restore this class's values after the base class handles its
 * own.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Dalveno.EcoConnect.EcoConnectFoundation;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [DisplayName("Vertical Bar Plot")]
    [XmlRoot(ElementName = "VerticalBarPlot")]
    public class VerticalBarPlot : EcChartDefinition.Plot.SingleNumericPlot
    {
        #region _fillColor

        /// <summary>
        /// Both colour fields start at the default white, so the string and Color views match
        /// before any setter runs.
        /// </summary>
        private string _fillColourInString = PlotDefaultValue.WhiteColorInString;

        [Browsable(false)]
        [XmlAttribute(AttributeName = "FillColour")]
        public string FillColour
        {
            get { return _fillColourInString; }
            set
            {
                // Returning on an unchanged value is what ends the mutual calls between FillColour
                // and FillColourInColor, because each passes a value on only when it differs from
                // what it holds.
                if (_fillColourInString == value)
                {
                    return;
                }
                _fillColourInString = value;
                FillColourInColor = _fillColourInString.ConvertToColor();
            }
        }

        /// <summary>
        /// NonSerialized and the XmlIgnore on the property keep the Color out of serialization, so
        /// the fill colour is saved only as the FillColour string.
        /// </summary>
        [NonSerialized]
        private System.Windows.Media.Color _fillColourInColor = PlotDefaultValue.WhiteColor;

        [System.ComponentModel.Category("Plot")]
        [DisplayName("Fill Colour")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(2)]
        [XmlIgnore]
        public System.Windows.Media.Color FillColourInColor
        {
            get { return _fillColourInColor; }
            set
            {
                if (_fillColourInColor == value)
                {
                    return;
                }
                _fillColourInColor = value;
                FillColour = _fillColourInColor.ConvertToString();
            }
        }

        #endregion 

        /// <summary>
        /// The default of 3600 seconds gives one-hour bars.
        /// </summary>
        [System.ComponentModel.Category("Plot")]
        [DisplayName("Bar Width (seconds)")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(4)]
        [XmlAttribute(AttributeName = "BarWidthSeconds")]
        public long BarWidthSeconds { set; get; } = 3600;

        /// <summary>
        /// No initializer, so the shift defaults to zero seconds.
        /// </summary>
        [System.ComponentModel.Category("Plot")]
        [DisplayName("Plot Shift (seconds)")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(6)]
        [XmlAttribute(AttributeName = "PlotShiftSeconds")]

        public long PlotShiftSeconds { set; get; }
        [System.ComponentModel.Category("Display")]
        [DisplayName("Enable Bar Padding")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(10)]
        [XmlAttribute(AttributeName = "EnableBarPadding")]
        public bool EnableBarPadding { set; get; } = true;

        /// <summary>
        /// Defaults to Right, whereas SwatchPlot defaults its ValidityTimePoint to Mid.
        /// </summary>
        [System.ComponentModel.Category("Plot")]
        [DisplayName("Validity Time Position")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(5)]
        [XmlAttribute(AttributeName = "ValidityTimePoint")]
        public Resources.ValidityTimePointType ValidityTimePoint { set; get; } =
            Resources.ValidityTimePointType.Right;


        /// <summary>
        /// Snapshot fields filled by BackupData. Before that call they hold type defaults, so
        /// Rollback would write zeros, false and the enum's zero value.
        /// </summary>
        private System.Windows.Media.Color _fillColorBackup;
        private long _barWidthSecondsBackup;
        private bool _enableBarPaddingBackup;
        private Resources.ValidityTimePointType _validityTimePointBackup;
        private long _plotShiftSecondsBackup;

        /// <summary>
        /// Starts false, which matches the Browsable(false) that the seconds and type properties
        /// start with.
        /// </summary>
        private bool _showAccumulationInterval = false;


        private bool _showAccumulationIntervalBackup;
        private double _accumulationIntervalSecondsBackup;
        private AccumulationIntervalModeType _accumulationIntervalTypeBackup;

        /// <summary>
        /// Starts hidden by Browsable(false). Only the IsAccumulationProduct and ShowAllSeries
        /// setters can make this entry visible.
        /// </summary>
        [System.ComponentModel.Category("Display")]
        [DisplayName("Show Accumulation Interval")]
        [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(false)]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(10)]
        [XmlAttribute(AttributeName = "ShowAccumulationInterval")]
        public bool ShowAccumulationInterval { 
            get { return _showAccumulationInterval; }
            // Here the visibility of the seconds and type entries follows this flag alone, without
            // consulting ShowAllSeries. Whichever of this setter and ShowAllSeries runs last
            // decides whether those entries show.
            set {
                _showAccumulationInterval = value;
                this.SetAttribute<System.ComponentModel.BrowsableAttribute>("AccumulationIntervalSeconds", _showAccumulationInterval, "browsable");
                this.SetAttribute<System.ComponentModel.BrowsableAttribute>("AccumulationIntervalType", _showAccumulationInterval, "browsable");
                
            }
        }

        /// <summary>
        /// Stored as a double, unlike the long second counts above. Hidden until
        /// ShowAccumulationInterval makes it browsable.
        /// </summary>
        [System.ComponentModel.Category("Display")]
        [DisplayName("Accumulation Interval Seconds")]
        [System.ComponentModel.Browsable(false)]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(12)]
        [XmlAttribute(AttributeName = "AccumulationIntervalSeconds")]
        public double AccumulationIntervalSeconds { set; get; }

        [System.ComponentModel.Category("Display")]
        [DisplayName("Accumulation Interval Type")]
        [System.ComponentModel.Browsable(false)]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(11)]
        [XmlAttribute(AttributeName = "AccumulationIntervalType")]
        public AccumulationIntervalModeType AccumulationIntervalType { set; get; }


        private bool _showAllSeries = false;
        [System.ComponentModel.Category("Display")]
        [DisplayName("Show All Series")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrderAttribute(8)]
        [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
        [XmlAttribute(AttributeName = "ShowAllSeries")]
        public override bool ShowAllSeries
        {
            get
            {
                return _showAllSeries;
            }
            // Showing all series hides all three accumulation entries. With this flag off, the
            // checkbox shows only for an accumulation product, and the seconds and type entries
            // show only when ShowAccumulationInterval is on. For example, with product true and
            // interval true, setting this to true hides all three, and setting it back to false
            // shows all three again.
            set
            {
                _showAllSeries = value;
                this.SetAttribute<System.ComponentModel.BrowsableAttribute>("ShowAccumulationInterval", !_showAllSeries && _isAccumulationProduct, "browsable");
                this.SetAttribute<System.ComponentModel.BrowsableAttribute>("AccumulationIntervalSeconds", !_showAllSeries && ShowAccumulationInterval, "browsable");
                this.SetAttribute<System.ComponentModel.BrowsableAttribute>("AccumulationIntervalType", !_showAllSeries && ShowAccumulationInterval, "browsable");
            }
        }

        /// <summary>
        /// Marked XmlIgnore, so after loading it keeps its false default until code sets it.
        /// </summary>
        private bool _isAccumulationProduct = false;
        [Browsable(false)]
        [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
        [XmlIgnore]
        public bool IsAccumulationProduct { 
            get { return _isAccumulationProduct; }
            // Shows or hides the ShowAccumulationInterval entry by this flag alone, without
            // checking ShowAllSeries, so the later of the two setters decides that entry.
            set { _isAccumulationProduct = value;
                this.SetAttribute<System.ComponentModel.BrowsableAttribute>("ShowAccumulationInterval", _isAccumulationProduct, "browsable");
            }
        }

        /// <summary>
        /// Saves after the base class does. ShowAllSeries and IsAccumulationProduct are not in this
        /// class's snapshot.
        /// </summary>
        public override void BackupData()
        {
            base.BackupData();
            _fillColorBackup = FillColourInColor;
            _barWidthSecondsBackup = BarWidthSeconds;
            _validityTimePointBackup = ValidityTimePoint;
            _plotShiftSecondsBackup = PlotShiftSeconds;
            _enableBarPaddingBackup = EnableBarPadding;
            _showAccumulationIntervalBackup = ShowAccumulationInterval;
            _accumulationIntervalSecondsBackup = AccumulationIntervalSeconds;
            _accumulationIntervalTypeBackup = AccumulationIntervalType;
        }

        /// <summary>
        /// Restoring ShowAccumulationInterval runs its setter, so the seconds and type entries are
        /// shown or hidden to match the restored flag. Restoring FillColourInColor likewise
        /// refreshes the FillColour string.
        /// </summary>
        public override void Rollback()
        {
            base.Rollback();
            FillColourInColor = _fillColorBackup;
            BarWidthSeconds = _barWidthSecondsBackup;
            ValidityTimePoint = _validityTimePointBackup;
            PlotShiftSeconds = _plotShiftSecondsBackup;
            EnableBarPadding = _enableBarPaddingBackup;
            ShowAccumulationInterval = _showAccumulationIntervalBackup;
            AccumulationIntervalSeconds = _accumulationIntervalSecondsBackup;
            AccumulationIntervalType = _accumulationIntervalTypeBackup;
        }
    }
}
