/*
 * Describes a scatter plot with a marker style and size, a fill colour string and accumulation
 * interval settings whose visibility in the property grid depends on other flags. The
 * ShowAllSeries setter applies the full rule: the interval toggle shows for an accumulation
 * product with all-series off, and the interval fields show with all-series off and the toggle on.
 * The other two setters update just the flags they touch. IsAccumulationProduct is left out of XML
 * and binary serialization, so it is false after loading until set. BackupData and Rollback add
 * these settings to the base snapshot.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [XmlRoot(ElementName = "ScatterPlot")]
    [DisplayName("Scatter Plot")]
    public class ScatterPlot : SingleNumericPlot
    {
        // Backing variables for the properties
        private MarkerStyleType _markerStyleBackup;
        private Int64 _markerSizeBackup;
        private bool _showAccumulationIntervalBackup;
        private double _accumulationIntervalBackup;
        private AccumulationIntervalModeType _accumulationIntervalTypeBackup;
        private bool _showAccumulationInterval;
        private bool _showAllSeries;
        private bool _showAllSeriesBackup;
        [NonSerialized]
        private bool _isAccumulationProduct;

        [Category("Plot")]
        [DisplayName("Marker Style")]
        [PropertyOrder(5)]
        [XmlAttribute(AttributeName = "MarkerStyle")]
        public MarkerStyleType MarkerStyle
        {
            get;
            set;
        }

        [Category("Plot")]
        [DisplayName("Marker Size")]
        [PropertyOrder(6)]
        [XmlAttribute(AttributeName = "MarkerSize")]
        public Int64 MarkerSize
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as a plain hidden string with no Color counterpart, unlike the line colour.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "FillColour")]
        public string FillColour
        {
            get;
            set;
        }

        /// <summary>
        /// Starts hidden through its Browsable(false) attribute and is revealed by the
        /// IsAccumulationProduct and ShowAllSeries setters.
        /// </summary>
        [Browsable(false)]
        [Category("Display")]
        [DisplayName("Show Accumulation Interval")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)] 
        [PropertyOrder(10)]
        [XmlAttribute("ShowAccumulationInterval")]
        public bool ShowAccumulationInterval
        {
            get
            {
                return _showAccumulationInterval;
            }
            set
            {
                _showAccumulationInterval = value;

                // Shows or hides the interval seconds and type from this flag alone, without
                // looking at ShowAllSeries; the ShowAllSeries setter applies that extra condition.
                this.SetAttribute<BrowsableAttribute>(nameof(AccumulationIntervalSeconds), _showAccumulationInterval, "browsable");
                this.SetAttribute<BrowsableAttribute>(nameof(AccumulationIntervalType), _showAccumulationInterval, "browsable");
            }
        }

        [Category("Display")]
        [DisplayName("Accumulation Interval Seconds")]
        [Browsable(false)]
        [PropertyOrder(12)]
        [XmlAttribute("AccumulationIntervalSeconds")]
        public double AccumulationIntervalSeconds
        {
            get;
            set;
        }

        [Category("Display")]
        [DisplayName("Accumulation Interval Type")]
        [Browsable(false)]
        [PropertyOrder(11)]
        [XmlAttribute("AccumulationIntervalType")]
        public AccumulationIntervalModeType AccumulationIntervalType
        {
            get;
            set;
        }

        [Category("Display")]
        [DisplayName("Show All Series")]
        [PropertyOrder(8)]
        [RefreshProperties(RefreshProperties.All)]
        [XmlAttribute("ShowAllSeries")]
        public override bool ShowAllSeries
        {
            get
            {
                return _showAllSeries;
            }
            set
            {
                _showAllSeries = value;
                // Recomputes all three accumulation flags. Example: with IsAccumulationProduct and
                // ShowAccumulationInterval both true, setting ShowAllSeries to false shows the
                // toggle, seconds and type, and setting it to true hides all three.
                this.SetAttribute<BrowsableAttribute>(nameof(this.ShowAccumulationInterval), !_showAllSeries && _isAccumulationProduct, "browsable");
                this.SetAttribute<BrowsableAttribute>(nameof(this.AccumulationIntervalSeconds), !_showAllSeries && this.ShowAccumulationInterval, "browsable");
                this.SetAttribute<BrowsableAttribute>(nameof(this.AccumulationIntervalType), !_showAllSeries && this.ShowAccumulationInterval, "browsable");
            }
        }

        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        [XmlIgnore]
        public bool IsAccumulationProduct
        {
            get
            {
                return _isAccumulationProduct;
            }
            set
            {
                _isAccumulationProduct = value;
                // Only the toggle's flag follows this value; the interval seconds and type keep
                // the visibility they already have.
                this.SetAttribute<BrowsableAttribute>(nameof(this.ShowAccumulationInterval), _isAccumulationProduct, "browsable");
            }
        }

        public override void BackupData()
        {
            base.BackupData();
            _markerSizeBackup = MarkerSize;
            _markerStyleBackup = MarkerStyle;
            _showAccumulationIntervalBackup = ShowAccumulationInterval;
            _accumulationIntervalBackup = AccumulationIntervalSeconds;
            _accumulationIntervalTypeBackup = AccumulationIntervalType;
            _showAllSeriesBackup = ShowAllSeries;
          
        }

        public override void Rollback()
        {
            base.Rollback();
            MarkerSize = _markerSizeBackup;
            MarkerStyle = _markerStyleBackup;
            // ShowAccumulationInterval is restored before ShowAllSeries, so the last setter run
            // recomputes every accumulation flag from the restored interval and all-series
            // settings.
            ShowAccumulationInterval = _showAccumulationIntervalBackup;
            AccumulationIntervalSeconds = _accumulationIntervalBackup;
            AccumulationIntervalType = _accumulationIntervalTypeBackup;
            ShowAllSeries = _showAllSeriesBackup;
        }
    }
}
