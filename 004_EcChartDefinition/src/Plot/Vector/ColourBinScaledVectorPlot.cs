using EcChartDefinition.DataSource;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition.Plot.Vector
{
    /// <summary>
    /// Class ColourBinScaledVectorPlot.
    /// Implements the <see cref="EcChartDefinition.Plot.Vector.VectorPlot" />
    /// </summary>
    /// <seealso cref="EcChartDefinition.Plot.Vector.VectorPlot" />
    [Serializable]
    [System.Xml.Serialization.XmlRoot(ElementName = "ColourBinScaledVectorPlot")]
    public class ColourBinScaledVectorPlot : VectorPlot
    {
        #region Backup Variables

        private double _magnitudeMinBackup;
        private double _magnitudeMaxBackup;
        private double _lengthMinBackup;
        private double _lengthMaxBackup;
        private string _colourationLabelBackup;
        private bool _showSwtchKeyBackup;
        private Resources.AxisPositionType _swatchKeyLocaitonBackup;

        #endregion Backup Variables

        #region Plot Studio Properties

        /// <summary>
        /// Gets or sets the magnitude minimum.
        /// </summary>
        /// <value>The magnitude minimum.</value>
        [Category("Plot")]
        [DisplayName("Magnitude Min")]
        [XmlAttribute(AttributeName = "MagnitudeMin")]
        public double MagnitudeMin { get; set; }

        /// <summary>
        /// Gets or sets the magnitude maximum.
        /// </summary>
        /// <value>The magnitude maximum.</value>
        [Category("Plot")]
        [DisplayName("Magnitude Max")]
        [XmlAttribute(AttributeName = "MagnitudeMax")]
        public double MagnitudeMax { get; set; } = 100;

        /// <summary>
        /// Gets or sets the length minimum.
        /// </summary>
        /// <value>The length minimum.</value>
        [Category("Plot")]
        [DisplayName("Length Min")]
        [XmlAttribute(AttributeName = "LengthMin")]
        public double LengthMin { get; set; } = 10;

        /// <summary>
        /// Gets or sets the legth maximum.
        /// </summary>
        /// <value>The legth maximum.</value>
        [Category("Plot")]
        [DisplayName("Legth Max")]
        [XmlAttribute(AttributeName = "LengthMax")]
        public double LengthMax { get; set; } = 30;

        #endregion Plot Studio Properties

        #region Plot

        /// <summary>
        /// Gets or sets the type of the plot.
        /// </summary>
        /// <value>The type of the plot.</value>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "PlotStyle")]
        public override Resources.VectorPlotType PlotStyle { get; set; } = Resources.VectorPlotType.ScaledArrow;

        /// <summary>
        /// Gets or sets the colouration label.
        /// </summary>
        /// <value>The colouration label.</value>
        [Category("Plot")]
        [DisplayName("Colouration Label")]
        [XmlAttribute(AttributeName = "ColourationLabel")]
        public string ColourationLabel { get; set; } = "";

        /// <summary>
        /// Gets or sets a value indicating whether [show swatch key].
        /// </summary>
        /// <value><c>true</c> if [show swatch key]; otherwise, <c>false</c>.</value>
        [Category("Plot")]
        [DisplayName("Show Swatch Key")]
        [XmlAttribute(AttributeName = "ShowSwatchKey")]
        public bool ShowSwatchKey { get; set; } = true;

        /// <summary>
        /// Gets or sets the swatch key location.
        /// </summary>
        /// <value>The swatch key location.</value>
        [Category("Plot")]
        [DisplayName("Swatch Key Location")]
        [XmlAttribute(AttributeName = "SwatchKeyLocation")]
        public Resources.AxisPositionType SwatchKeyLocation { get; set; } = Resources.AxisPositionType.RightInner;

        [XmlArrayItem("SwatchColourValueRange", typeof(SwatchColourValueRange))]
        public List<SwatchColourValueRange> RangeBands { get; set; } = new List<SwatchColourValueRange>();

        #endregion Plot

        #region Developer Setting

        /// <summary>
        /// Gets or sets the colouration data source key.
        /// </summary>
        /// <value>The colouration data source key.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Colouration DataSource Key")]
        [XmlAttribute(AttributeName = "ColourationDataSourceKey")]
        public string ColourationDataSourceKey { get; set; }

        [NonSerialized]
        private MintakaDataSource _colourationDataSource;

        /// <summary>
        /// Gets or sets the colouration data source.
        /// </summary>
        /// <value>The colouration data source.</value>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Colouration DataSource")]
        [PropertyOrder(3)]
        [XmlIgnore]
        [ExpandableObject()]
        public MintakaDataSource ColourationDataSource
        {
            get => _colourationDataSource;
            set => _colourationDataSource = value;
        }

        #endregion Developer Setting

        #region Abstract Methods from VectorPlot

        public override List<string> GetDataSourceKeys()
        {
            var ret = base.GetDataSourceKeys();
            ret.Add(ColourationDataSourceKey);
            return ret;
        }

        #endregion Abstract Methods from VectorPlot

        #region Clone BackupData Rollback

        /// <summary>
        /// Backups the data.
        /// </summary>
        public override void BackupData()
        {
            base.BackupData();

            this._magnitudeMinBackup = this.MagnitudeMin;
            this._magnitudeMaxBackup = this.MagnitudeMax;
            this._lengthMaxBackup = this.LengthMax;
            this._lengthMinBackup = this.LengthMin;

            this._colourationLabelBackup = ColourationLabel;
            this._showSwtchKeyBackup = ShowSwatchKey;
            this._swatchKeyLocaitonBackup = SwatchKeyLocation;
        }

        /// <summary>
        /// Rollbacks this instance.
        /// </summary>
        public override void Rollback()
        {
            base.Rollback();

            this.MagnitudeMax = this._magnitudeMaxBackup;
            this.MagnitudeMin = this._magnitudeMinBackup;
            this.LengthMax = this._lengthMaxBackup;
            this.LengthMin = this._lengthMinBackup;

            ColourationLabel = _colourationLabelBackup;
            ShowSwatchKey = _showSwtchKeyBackup;
            SwatchKeyLocation = _swatchKeyLocaitonBackup;
        }

        #endregion Clone BackupData Rollback
    }
}
