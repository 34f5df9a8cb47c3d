using EcChartDefinition.DataSource;
using Dalveno.EcoConnect.EcoConnectFoundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition.Plot
{
    /// <summary>
    /// Represents a vertical box plot.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "VerticalBoxPlot")]
    public class VerticalBoxPlot : NumericPlot
    {
        private string _lineColorInString = PlotDefaultValue.WhiteColorInString;
        private string _medianLineColorInString = PlotDefaultValue.WhiteColorInString;
        private string _fillColorInString = PlotDefaultValue.WhiteColorInString;
        private string _outerHighLineColorInString = PlotDefaultValue.WhiteColorInString;
        private string _outerLowLineColorInString = PlotDefaultValue.WhiteColorInString;

        [NonSerialized]
        private Color _lineColor = PlotDefaultValue.WhiteColor;

        [NonSerialized]
        private Color _medianLineColor = PlotDefaultValue.WhiteColor;

        [NonSerialized]
        private Color _fillColor = PlotDefaultValue.WhiteColor;

        [NonSerialized]
        private Color _outerHighLineColor = PlotDefaultValue.WhiteColor;

        [NonSerialized]
        private Color _outerLowLineColor = PlotDefaultValue.WhiteColor;

        #region Backup Variables

        private Color _lineColorBackup = PlotDefaultValue.WhiteColor;
        private Color _medianLineColorBackup = PlotDefaultValue.WhiteColor;
        private Color _fillColorBackup = PlotDefaultValue.WhiteColor;
        private Color _outerHighLineColorBackup = PlotDefaultValue.WhiteColor;
        private Color _outerLowLineColorBackup = PlotDefaultValue.WhiteColor;

        #endregion Backup Variables

        #region Properties

        #region Hide

        /// <summary>
        /// Gets or sets the median data source key.
        /// </summary>
        /// <value>The median data source key.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "MedianDataSourceKey")]
        public string MedianDataSourceKey { get; set; }

        #endregion Hide

        #region Plot

        /// <summary>
        /// Gets or sets the median label.
        /// </summary>
        /// <value>The median label.</value>
        [Category("Plot")]
        [DisplayName("Median Label")]
        [PropertyOrder(1)]
        public string MedianLabel { get; set; }

        #endregion Plot

        #region Hide

        /// <summary>
        /// Gets or sets the line color string.
        /// </summary>
        /// <value>The color of the line string.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "LineColour")]
        public string LineColour
        {
            get
            {
                return this._lineColorInString;
            }

            set
            {
                if (this._lineColorInString == value)
                {
                    return;
                }

                this._lineColorInString = value;

                this.LineColourInColor = this._lineColorInString.ConvertToColor();
            }
        }

        /// <summary>
        /// Gets or sets the color of the line.
        /// </summary>
        /// <value>The color of the line.</value>
        [Category("Plot")]
        [DisplayName("Line Colour")]
        [PropertyOrder(2)]
        [XmlIgnore]
        public Color LineColourInColor
        {
            get
            {
                return this._lineColor;
            }

            set
            {
                if (this._lineColor == value)
                {
                    return;
                }

                this._lineColor = value;

                this.LineColour = this._lineColor.ConvertToString();
            }
        }

        #endregion Hide

        #region Plot

        /// <summary>
        /// Gets or sets the line thickness.
        /// </summary>
        /// <value>The line thickness.</value>
        [Category("Plot")]
        [DisplayName("Line Thickness")]
        [PropertyOrder(3)]
        [XmlAttribute(AttributeName = "LineThickness")]
        public long LineThickness { get; set; }

        #endregion Plot

        #region Hide

        /// <summary>
        /// Gets or sets the fill color string.
        /// </summary>
        /// <value>The color of the fill string.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "FillColour")]
        public string FillColour
        {
            get
            {
                return this._fillColorInString;
            }

            set
            {
                if (this._fillColorInString == value)
                {
                    return;
                }

                this._fillColorInString = value;

                this.FillColourInColor = this._fillColorInString.ConvertToColor();
            }
        }

        #endregion Hide

        #region Plot

        /// <summary>
        /// Gets or sets the color of the fill.
        /// </summary>
        /// <value>The color of the fill.</value>
        [Category("Plot")]
        [DisplayName("Fill Colour")]
        [PropertyOrder(4)]
        [XmlIgnore]
        public Color FillColourInColor
        {
            get
            {
                return this._fillColor;
            }

            set
            {
                if (this._fillColor == value)
                {
                    return;
                }

                this._fillColor = value;

                this.FillColour = this._fillColor.ConvertToString();
            }
        }

        /// <summary>
        /// Gets or sets the median line colour string.
        /// </summary>
        /// <value>The median line colour string.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "MedianLineColour")]
        public string MedianLineColour
        {
            get
            {
                return this._medianLineColorInString;
            }

            set
            {
                if (this._medianLineColorInString == value)
                {
                    return;
                }

                this._medianLineColorInString = value;

                this.MedianLineColourInColor = this._medianLineColorInString.ConvertToColor();
            }
        }

        /// <summary>
        /// Gets or sets the color of the median line.
        /// </summary>
        /// <value>The color of the median line.</value>
        [Category("Plot")]
        [DisplayName("Median Line Colour")]
        [PropertyOrder(7)]
        [XmlIgnore]
        public Color MedianLineColourInColor
        {
            get
            {
                return this._medianLineColor;
            }

            set
            {
                if (this._medianLineColor == value)
                {
                    return;
                }

                this._medianLineColor = value;

                this.MedianLineColour = this._medianLineColor.ConvertToString();
            }
        }

        /// <summary>
        /// Gets or sets the median line thickness.
        /// </summary>
        /// <value>The median line thickness.</value>
        [Category("Plot")]
        [DisplayName("Median Line Thickness")]
        [PropertyOrder(8)]
        [XmlAttribute(AttributeName = "MedianLineThickness")]
        public long MedianLineThickness { get; set; } = 3;

        #endregion Plot

        #region Hide

        /// <summary>
        /// Gets or sets the inner high data source key.
        /// </summary>
        /// <value>The inner high data source key.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "InnerHighDataSourceKey")]
        public string InnerHighDataSourceKey { get; set; } = "";

        #endregion Hide

        #region Plot

        /// <summary>
        /// Gets or sets the inner high label.
        /// </summary>
        /// <value>The inner high label.</value>
        [Category("Plot")]
        [DisplayName("Inner High Label")]
        [PropertyOrder(9)]
        [XmlAttribute(AttributeName = "InnerHighLabel")]
        public string InnerHighLabel { get; set; } = "";

        #endregion Plot

        #region Hide

        /// <summary>
        /// Gets or sets the inner low data source key.
        /// </summary>
        /// <value>The inner low data source key.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "InnerLowDataSourceKey")]
        public string InnerLowDataSourceKey { get; set; } = "";

        #endregion Hide

        #region Plot

        /// <summary>
        /// Gets or sets the inner low label.
        /// </summary>
        /// <value>The inner low label.</value>
        [Category("Plot")]
        [DisplayName("Inner Low Label")]
        [PropertyOrder(10)]
        [XmlAttribute(AttributeName = "InnerLowLabel")]
        public string InnerLowLabel { get; set; } = "";

        #endregion Plot

        #region Hide

        /// <summary>
        /// Gets or sets the outer high data source key.
        /// </summary>
        /// <value>The outer high data source key.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "OuterHighDataSourceKey")]
        public string OuterHighDataSourceKey { get; set; } = "";

        #endregion Hide

        #region Plot

        /// <summary>
        /// Gets or sets the outer high label.
        /// </summary>
        /// <value>The outer high label.</value>
        [Category("Plot")]
        [DisplayName("Outer High Label")]
        [PropertyOrder(11)]
        [XmlAttribute(AttributeName = "OuterHighLabel")]
        public string OuterHighLabel { get; set; } = "";

        /// <summary>
        /// Gets or sets the outer high line colour string.
        /// </summary>
        /// <value>The outer high line colour string.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "OuterHighLineColour")]
        public string OuterHighLineColour
        {
            get
            {
                return this._outerHighLineColorInString;
            }

            set
            {
                if (this._outerHighLineColorInString == value)
                {
                    return;
                }

                this._outerHighLineColorInString = value;

                this.OuterHighLineColourInColor = this._outerHighLineColorInString.ConvertToColor();
            }
        }

        /// <summary>
        /// Gets or sets the color of the outer high line.
        /// </summary>
        /// <value>The colour of the outer high line.</value>
        [Category("Plot")]
        [DisplayName("Outer High Line Colour")]
        [PropertyOrder(12)]
        [XmlIgnore]
        public Color OuterHighLineColourInColor
        {
            get
            {
                return this._outerHighLineColor;
            }

            set
            {
                if (this._outerHighLineColor == value)
                {
                    return;
                }

                this._outerHighLineColor = value;

                this.OuterHighLineColour = this._outerHighLineColor.ConvertToString();
            }
        }

        /// <summary>
        /// Gets or sets the outer high line thickness.
        /// </summary>
        /// <value>The outer high line thickness.</value>
        [Category("Plot")]
        [DisplayName("Outer High Line Thickness")]
        [PropertyOrder(13)]
        [XmlAttribute(AttributeName = "OuterHighLineThickness")]
        public long OuterHighLineThickness { get; set; } = 2;

        /// <summary>
        /// Gets or sets the outer low data source key.
        /// </summary>
        /// <value>The outer low data source key.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "OuterLowDataSourceKey")]
        public string OuterLowDataSourceKey { get; set; } = "";

        #endregion Plot

        #region Hide

        /// <summary>
        /// Gets or sets the outer low label.
        /// </summary>
        /// <value>The outer low label.</value>
        [Category("Plot")]
        [DisplayName("Outer Low Label")]
        [PropertyOrder(14)]
        [XmlAttribute(AttributeName = "OuterLowLabel")]
        public string OuterLowLabel { get; set; } = "";

        /// <summary>
        /// Gets or sets the outer low line colour string.
        /// </summary>
        /// <value>The outer low line colour string.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "OuterLowLineColour")]
        public string OuterLowLineColour
        {
            get
            {
                return this._outerLowLineColorInString;
            }

            set
            {
                if (this._outerLowLineColorInString == value)
                {
                    return;
                }

                this._outerLowLineColorInString = value;

                this.OuterLowLineColourInColor = this._outerLowLineColorInString.ConvertToColor();
            }
        }

        #endregion Hide

        #region Plot

        /// <summary>
        /// Gets or sets the color of the outer low line.
        /// </summary>
        /// <value>The colour of the outer low line.</value>
        [Category("Plot")]
        [DisplayName("Outer Low Line Colour")]
        [PropertyOrder(15)]
        [XmlIgnore]
        public Color OuterLowLineColourInColor
        {
            get
            {
                return this._outerLowLineColor;
            }

            set
            {
                if (this._outerLowLineColor == value)
                {
                    return;
                }

                this._outerLowLineColor = value;

                this.OuterLowLineColour = this._outerLowLineColor.ConvertToString();
            }
        }

        /// <summary>
        /// Gets or sets the outer low line thickness.
        /// </summary>
        /// <value>The outer low line thickness.</value>
        [Category("Plot")]
        [DisplayName("Outer Low Line Thickness")]
        [PropertyOrder(16)]
        [XmlAttribute(AttributeName = "OuterLowLineThickness")]
        public long OuterLowLineThickness { get; set; } = 2;

        #endregion Plot

        #region Hide

        /// <summary>
        /// Gets or sets the opacity data source key.
        /// </summary>
        /// <value>The opacity data source key.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "OpacityDataSourceKey")]
        public string OpacityDataSourceKey { get; set; } = "";

        #endregion Hide

        #region Plot

        /// <summary>
        /// Gets or sets the opacity label.
        /// </summary>
        /// <value>The opacity label.</value>
        [Category("Plot")]
        [DisplayName("Opacity Label")]
        [PropertyOrder(17)]
        [XmlAttribute(AttributeName = "OpacityLabel")]
        public string OpacityLabel { get; set; } = "";

        /// <summary>
        /// Gets or sets the opacity min val.
        /// </summary>
        /// <value>The opacity min val.</value>
        [Category("Plot")]
        [DisplayName("Opacity Min Val")]
        [PropertyOrder(18)]
        [XmlAttribute(AttributeName = "OpacityMinVal")]
        public double OpacityMinVal { get; set; }

        /// <summary>
        /// Gets or sets the opacity max val.
        /// </summary>
        /// <value>The opacity max val.</value>
        [Category("Plot")]
        [DisplayName("Opacity Max Val")]
        [PropertyOrder(19)]
        [XmlAttribute(AttributeName = "OpacityMaxVal")]
        public double OpacityMaxVal { get; set; } = 100;

        #endregion Plot

        #region Developer Settings

        /// <summary>
        /// Gets or sets the median data source.
        /// </summary>
        /// <value>The median data source.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Median DataSource")]
        [PropertyOrder(1)]
        [XmlIgnore]
        [ExpandableObject()]
        public MintakaDataSource MedianDataSource
        {
            get => _medianDataSource;
            set => _medianDataSource = value;
        }

        [NonSerialized]
        private MintakaDataSource _medianDataSource;

        /// <summary>
        /// Gets or sets the inner high data source.
        /// </summary>
        /// <value>The inner high data source.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Inner High DataSource")]
        [PropertyOrder(2)]
        [XmlIgnore]
        [ExpandableObject()]
        public MintakaDataSource InnerHighDataSource
        {
            get => _innerHighDataSource;
            set => _innerHighDataSource = value;
        }

        [NonSerialized]
        private MintakaDataSource _innerHighDataSource;

        /// <summary>
        /// Gets or sets the inner low data source.
        /// </summary>
        /// <value>The inner low data source.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Inner Low DataSource")]
        [PropertyOrder(3)]
        [XmlIgnore]
        [ExpandableObject()]
        public MintakaDataSource InnerLowDataSource
        {
            get => _innerLowDataSource;
            set => _innerLowDataSource = value;
        }

        [NonSerialized]
        private MintakaDataSource _innerLowDataSource;

        /// <summary>
        /// Gets or sets a value indicating whether to use outer high marker.
        /// </summary>
        /// <value><c>true</c> if use outer high marker; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Use Outer High Marker")]
        [PropertyOrder(4)]
        [XmlAttribute(AttributeName = "UseOuterHighMarker")]
        public bool UseOuterHighMarker { get; set; } = true;

        /// <summary>
        /// Gets or sets the outer high data source.
        /// </summary>
        /// <value>The outer high data source.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Outer High DataSource")]
        [PropertyOrder(5)]
        [XmlIgnore]
        [ExpandableObject()]
        public MintakaDataSource OuterHighDataSource
        {
            get => _outerHighDataSource;
            set => _outerHighDataSource = value;
        }

        [NonSerialized]
        private MintakaDataSource _outerHighDataSource;

        /// <summary>
        /// Gets or sets a value indicating whether to use outer low marker.
        /// </summary>
        /// <value><c>true</c> if use outer low marker; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Use Outer Low Marker")]
        [PropertyOrder(6)]
        [XmlAttribute(AttributeName = "UseOuterLowMarker")]
        public bool UseOuterLowMarker { get; set; } = true;

        /// <summary>
        /// Gets or sets the outer low data source.
        /// </summary>
        /// <value>The outer low data source.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Outer Low DataSource")]
        [PropertyOrder(7)]
        [XmlIgnore]
        [ExpandableObject()]
        public MintakaDataSource OuterLowDataSource
        {
            get => _outerLowDataSource;
            set => _outerLowDataSource = value;
        }

        [NonSerialized]
        private MintakaDataSource _outerLowDataSource;

        /// <summary>
        /// Gets or sets a value indicating whether to use opacity.
        /// </summary>
        /// <value><c>true</c> if use opacity; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Use Opacity")]
        [PropertyOrder(8)]
        [XmlAttribute(AttributeName = "UseOpacity")]
        public bool UseOpacity { get; set; }

        /// <summary>
        /// Gets or sets the opacity data source.
        /// </summary>
        /// <value>The opacity data source.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Opacity DataSource")]
        [PropertyOrder(9)]
        [XmlIgnore]
        [ExpandableObject()]
        public MintakaDataSource OpacityDataSource
        {
            get => _opacityDataSource;
            set => _opacityDataSource = value;
        }

        [NonSerialized]
        private MintakaDataSource _opacityDataSource;

        /// <summary>
        /// Gets or sets a value indicating whether [enable bar padding].
        /// </summary>
        /// <value><c>true</c> if [enable bar padding]; otherwise, <c>false</c>.</value>
        [Category("Display")]
        [DisplayName("Enable Bar Padding")]
        [PropertyOrder(10)]
        [XmlAttribute(AttributeName = "EnableBarPadding")]
        public bool EnableBarPadding { get; set; } = true;

        #endregion Developer Settings

        /// <summary>
        /// Gets or sets the width of the bar seconds.
        /// </summary>
        /// <value>The width of the bar seconds.</value>
        [Category("Plot")]
        [DisplayName("Bar Width (seconds)")]
        [PropertyOrder(5)]
        [XmlAttribute(AttributeName = "BarWidthSeconds")]
        public long BarWidthSeconds { get; set; } = 3600;

        /// <summary>
        /// Gets or sets the validity time point.
        /// </summary>
        /// <value>The validity time point.</value>
        [Category("Plot")]
        [DisplayName("Validity Time Position")]
        [PropertyOrder(6)]
        [XmlAttribute(AttributeName = "ValidityTimePoint")]
        public Resources.ValidityTimePointType ValidityTimePoint { get; set; } = Resources.ValidityTimePointType.Mid;

        #endregion Properties

        #region Backup Variables

        private string _medianLabelBackup;

        private long _thicknessBackup;
        private long _barWidthSecondsBackup;
        private bool _enableBarPaddingBackup;
        private Resources.ValidityTimePointType _validityTimePointBackup;

        private long _medianLineThicknessBackup;

        private string _innerHighLabelBackup;
        private string _innerLowLabelBackup;
        private string _outerHighLabelBackup;
        private string _outerLowLabelBackup;
        private long _outerHighLineThicknessBackup;
        private long _outerLowLineThicknessBackup;

        // Opacity related
        private string _opacityLabelBackup;
        private double _opacityMinValBackup;
        private double _opacityMaxValBackup;

        #endregion Backup Variables

        #region Abstract Methods from SeriesPlot

        /// <summary>
        /// Gets the data source keys.
        /// </summary>
        /// <returns>System.Collections.Generic.List&lt;System.String&gt;.</returns>
        public override List<string> GetDataSourceKeys()
        {
            var ret = new List<string>
            {
                MedianDataSourceKey,
                InnerHighDataSourceKey,
                InnerLowDataSourceKey
            };

            if (this.UseOuterHighMarker)
            {
                ret.Add(this.OuterHighDataSourceKey);
            }

            if (this.UseOuterLowMarker)
            {
                ret.Add(this.OuterLowDataSourceKey);
            }

            if (this.UseOpacity)
            {
                ret.Add(this.OpacityDataSourceKey);
            }

            return ret;
        }

        #endregion Abstract Methods from SeriesPlot

        #region Clone BackupData Rollback

        /// <summary>
        /// Backups the data.
        /// </summary>
        public override void BackupData()
        {
            base.BackupData();

            this._medianLabelBackup = this.MedianLabel;

            this._innerHighLabelBackup = this.InnerHighLabel;
            this._innerLowLabelBackup = this.InnerLowLabel;
            this._outerHighLabelBackup = this.OuterHighLabel;
            this._outerLowLabelBackup = this.OuterLowLabel;

            this._opacityLabelBackup = this.OpacityLabel;

            this._medianLineColorBackup = this.MedianLineColourInColor;
            this._lineColorBackup = this.LineColourInColor;
            this._fillColorBackup = this.FillColourInColor;
            this._outerHighLineColorBackup = this.OuterHighLineColourInColor;
            this._outerLowLineColorBackup = this.OuterLowLineColourInColor;

            this._outerHighLineThicknessBackup = this.OuterHighLineThickness;
            this._outerLowLineThicknessBackup = this.OuterLowLineThickness;
            this._thicknessBackup = this.LineThickness;
            this._barWidthSecondsBackup = this.BarWidthSeconds;
            this._medianLineThicknessBackup = this.MedianLineThickness;
            this._validityTimePointBackup = this.ValidityTimePoint;

            this._opacityMaxValBackup = this.OpacityMaxVal;
            this._opacityMinValBackup = this.OpacityMinVal;

            this._enableBarPaddingBackup = this.EnableBarPadding;
        }

        /// <summary>
        /// Rollbacks this instance.
        /// </summary>
        public override void Rollback()
        {
            base.Rollback();

            this.MedianLabel = this._medianLabelBackup;

            this.InnerHighLabel = this._innerHighLabelBackup;
            this.InnerLowLabel = this._innerLowLabelBackup;
            this.OuterHighLabel = this._outerHighLabelBackup;
            this.OuterLowLabel = this._outerLowLabelBackup;

            this.OpacityLabel = this._opacityLabelBackup;

            this.MedianLineColourInColor = this._medianLineColorBackup;
            this.LineColourInColor = this._lineColorBackup;
            this.FillColourInColor = this._fillColorBackup;
            this.OuterHighLineColourInColor = this._outerHighLineColorBackup;
            this.OuterLowLineColourInColor = this._outerLowLineColorBackup;

            this.OuterHighLineThickness = this._outerHighLineThicknessBackup;
            this.OuterLowLineThickness = this._outerLowLineThicknessBackup;
            this.LineThickness = this._thicknessBackup;
            this.BarWidthSeconds = this._barWidthSecondsBackup;
            this.MedianLineThickness = this._medianLineThicknessBackup;
            this.ValidityTimePoint = this._validityTimePointBackup;

            this.OpacityMaxVal = this._opacityMaxValBackup;
            this.OpacityMinVal = this._opacityMinValBackup;
            this.EnableBarPadding = this._enableBarPaddingBackup;
        }

        #endregion Clone BackupData Rollback
    }
}
