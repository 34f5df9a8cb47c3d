/*
 * Defines serializable swatch plot settings: a bar plot whose colour ranges are
 * ColourSwatchBarPlotRangeItem entries, and a swatch plot with a key and a list of
 * SwatchColourValueRange bands. Each range keeps its colour both as a string for XML and as a WPF
 * Color for editing, and the two setters update each other. ColourSwatchPlot saves its key
 * settings and copies of its bands in BackupData and restores them in Rollback, so BackupData must
 * run before the edits that Rollback is meant to undo.
 */
using EcChartDefinition.Resources;
using Dalveno.EcoConnect.EcoConnectFoundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition.Plot
{
    [Serializable, XmlRoot(ElementName = "ColourSwatchBarPlot")]
    public class ColourSwatchBarPlot : NumericPlot
    {
        #region CS

        [XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }

        [XmlAttribute(AttributeName = "DataSourceKey")]
        public string DataSourceKey { get; set; }

        [XmlAttribute(AttributeName = "LineThickness")]
        public long LineThickness { get; set; }

        [XmlAttribute(AttributeName = "LineColour")]
        public string LineColour { get; set; } = "#FFFFFFFF";

        /// <summary>
        /// The default of 3600 seconds makes each bar one hour wide.
        /// </summary>
        [XmlAttribute(AttributeName = "BarWidthSeconds")]
        public long BarWidthSeconds { get; set; } = 3600;

        [XmlAttribute(AttributeName = "ValidityTimePoint")]
        public ValidityTimePointType ValidityTimePoint { get; set; } = ValidityTimePointType.Mid;

        [XmlArray("ColourSwatchBarPlotRangeList")]
        [XmlArrayItem("ColourSwatchBarPlotRangeItem", Type = typeof(ColourSwatchBarPlotRangeItem))]
        public List<ColourSwatchBarPlotRangeItem> RangeItems { get; set; } = new List<ColourSwatchBarPlotRangeItem>();

        #endregion

    }

    [Serializable, XmlRoot(ElementName = "SwatchPlot")]
    [DisplayName("Colour Swatch Plot")]
    public class ColourSwatchPlot : SwatchPlot
    {
        private bool _showSwatchKeyBackup;
        private AxisPositionType _swatchKeyLocationBackup;
        /// <summary>
        /// Holds copies made by CopyRange, so edits to the live RangeBands items after a backup do
        /// not reach these entries.
        /// </summary>
        private List<SwatchColourValueRange> _rangeBandBackup;

        public override void BackupData()
        {
            // The base call comes first so inherited state is saved along with this class's
            // fields.
            base.BackupData();
            _showSwatchKeyBackup = ShowSwatchKey;
            _swatchKeyLocationBackup = SwatchKeyLocation;
            // If RangeBands is null, the backup is null too; otherwise each item is copied one at
            // a time.
            _rangeBandBackup = RangeBands?.ConvertAll(CopyRange);
        }

        private static SwatchColourValueRange CopyRange(SwatchColourValueRange source)
        {
            if (source == null) return null;
            // Keeps the runtime type: a ColourSwatchBarPlotRangeItem copy also carries
            // RangeLabelPoint, and any other source becomes a plain SwatchColourValueRange.
            var copy = source is ColourSwatchBarPlotRangeItem item
                ? new ColourSwatchBarPlotRangeItem { RangeLabelPoint = item.RangeLabelPoint }
                : new SwatchColourValueRange();
            copy.Label = source.Label;
            // Goes through the SwatchColour setter, which ignores null or empty text, so such a
            // source leaves the copy on its PlotDefaultValue colour; a non-empty value also
            // rebuilds the copy's Color.
            copy.SwatchColour = source.SwatchColour;
            copy.UpperLimit = source.UpperLimit;
            copy.UpperLimitComparisonType = source.UpperLimitComparisonType;
            copy.LowerLimit = source.LowerLimit;
            copy.LowerLimitComparisonType = source.LowerLimitComparisonType;
            copy.UnitsOfMeasure = source.UnitsOfMeasure;
            return copy;
        }

        public override void Rollback()
        {
            base.Rollback();
            ShowSwatchKey = _showSwatchKeyBackup;
            RangeBands = _rangeBandBackup;
            SwatchKeyLocation = _swatchKeyLocationBackup;
        }

        [Category("Plot"), DisplayName("Show Swatch Key"), PropertyOrder(7), XmlAttribute(AttributeName = "ShowSwatchKey")]
        public bool ShowSwatchKey { get; set; } = true;

        [Category("Plot"), DisplayName("Swatch Key Location"), PropertyOrder(8), XmlAttribute(AttributeName = "SwatchKeyLocation")]
        public AxisPositionType SwatchKeyLocation { get; set; } = AxisPositionType.RightInner;

        private List<SwatchColourValueRange> _rangeBands = new List<SwatchColourValueRange>();

        [Category("Plot"), DisplayName("Range Bands"), PropertyOrder(9), XmlArray("RangeBands")]
        [XmlArrayItem("SwatchColourValueRange", Type = typeof(SwatchColourValueRange))]
        public List<SwatchColourValueRange> RangeBands
        {
            get => _rangeBands;
            set => _rangeBands = value;
        }
    }

    [Serializable, XmlRoot(ElementName = "SwatchColourValueRange")]
    [DisplayName("Swatch Colour Value Range")]
    public class SwatchColourValueRange
    {
        [XmlAttribute(AttributeName = "Label")] public string Label { get; set; }

        #region Color

        /// <summary>
        /// The string and the Color both start from PlotDefaultValue and are kept in step by the
        /// two setters below.
        /// </summary>
        private string _swatchColorInString = PlotDefaultValue.WhiteColorInString;
        [NonSerialized]
        private Color _swatchColorInColor = PlotDefaultValue.WhiteColor;

        [Browsable(false)]
        [XmlAttribute(AttributeName = "SwatchColour")]
        public string SwatchColour
        {
            get => _swatchColorInString;
            set
            {
                // Null or empty input is dropped, so the colour cannot be cleared; an unchanged
                // string returns early, which also ends the round trip with SwatchColorInColor.
                if (string.IsNullOrEmpty(value) || _swatchColorInString == value) return;
                _swatchColorInString = value;
                // The converted Color goes to the Color setter, which writes back its own string
                // form; if that differs from the input, the stored string becomes the converted
                // form, and the calls then stop because both values agree.
                SwatchColorInColor = _swatchColorInString.ConvertToColor();
            }
        }

        /// <summary>
        /// XmlIgnore keeps this property out of XML; on load only SwatchColour is read, and its
        /// setter rebuilds this Color.
        /// </summary>
        [DisplayName("Swatch Color"), XmlIgnore]
        public Color SwatchColorInColor
        {
            get => _swatchColorInColor;
            set
            {
                // This check and the one in SwatchColour stop the two setters calling each other
                // once the values agree.
                if (_swatchColorInColor == value) return;
                _swatchColorInColor = value;
                SwatchColour = _swatchColorInColor.ConvertToString();
            }
        }
        #endregion

        [DisplayName("Upper Limit")]
        [XmlAttribute(AttributeName = "UpperLimit")]
        public double UpperLimit { get; set; }

        [DisplayName("Upper Limit Comparison Type")]
        [XmlAttribute(AttributeName = "UpperLimitComparisonType")]
        public ComparisonType UpperLimitComparisonType { get; set; } = ComparisonType.LT;

        [DisplayName("Lower Limit")]
        [XmlAttribute(AttributeName = "LowerLimit")]
        public double LowerLimit { get; set; }

        [DisplayName("Lower Limit Comparison Type")]
        [XmlAttribute(AttributeName = "LowerLimitComparisonType")]
        public ComparisonType LowerLimitComparisonType { get; set; } = ComparisonType.GTE;

        [DisplayName("Units Of Measure"), XmlAttribute(AttributeName = "UnitsOfMeasure")]
        public string UnitsOfMeasure { get; set; }
    }

    [Serializable, XmlRoot(ElementName = "ColourSwatchBarPlotRangeItem")]
    public class ColourSwatchBarPlotRangeItem : SwatchColourValueRange
    {
        #region CS

        /// <summary>
        /// Defaults to Max; CopyRange copies this value explicitly because it exists only on this
        /// subclass.
        /// </summary>
        [XmlAttribute(AttributeName = "RangeLabelPoint")]
        public RangeLabelPointType RangeLabelPoint { get; set; } = RangeLabelPointType.Max;

        #endregion
    }

}
