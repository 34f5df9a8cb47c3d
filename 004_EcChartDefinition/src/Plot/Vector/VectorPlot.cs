/*
 * Defines a vector plot whose settings are XML attributes and which is edited through a WPF
 * property grid. Each colour is kept twice, as a string for XML and as a Color for the grid, and
 * each setter writes the other form, with an equality check ending the round trip. Setting
 * PlotStyle shows or hides other grid properties by changing their Browsable attribute at run
 * time. The two data sources are referred to by key strings, and their objects are not serialised.
 * BackupData snapshots the editable values, and Rollback writes them back through the same
 * setters.
 */
using EcChartDefinition.DataSource;
using EcChartDefinition.Resources;
using EcChartDefinition;
using System;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Media;
using Dalveno.EcoConnect.EcoConnectFoundation;
namespace EcChartDefinition.Plot.Vector
{
    [DisplayName("Verdict Plot")]
    [Serializable]
    [XmlRoot(ElementName = "VectorPlot")]
    public class VectorPlot : Plot
    {
        /// <summary>
        /// [NonSerialized] on the Color fields leaves only these string forms for binary
        /// serialisation, while XmlSerializer works through the public properties instead.
        /// </summary>
        string _lineColorInString = PlotDefaultValue.WhiteColorInString;

        [NonSerialized]
        Color _lineColor = PlotDefaultValue.WhiteColor;

        string _arrowFillColorInString = PlotDefaultValue.WhiteColorInString;

        [NonSerialized]
        Color _arrowFillColor = PlotDefaultValue.WhiteColor;
        string _plotFillColorInString = PlotDefaultValue.WhiteColorInString;

        [NonSerialized]
        Color _plotFillColor = PlotDefaultValue.WhiteColor;

        /// <summary>
        /// Only DirectionDataSourceKey and MagnitudeDataSourceKey are persisted; these objects are
        /// excluded from binary serialisation and marked XmlIgnore on their properties.
        /// </summary>
        [NonSerialized]
        MintakaDataSource _directionDataSource;

        [NonSerialized]
        MintakaDataSource _magnitudeDataSource;

        /// <summary>
        /// No initializer, so it starts at the enum's zero value, which the constructor then
        /// applies through PlotStyle.
        /// </summary>
        VectorPlotType _plotStyle;


        // backup
        Color _lineColorBackup;
        Color _arrowFillColorBackup;
        Color _plotFillColorBackup;
        VectorPlotType _plotStyleTypeBackup;
        VectorPlotRotateType _rotatePointBackup;
        long _lineThicknessBackup;
        VectorPlotDirectionType _directionTypeBackup;
        string _labelBackup;
        string _magnitudeLabelBackup;
        string _directionlabelBackup;
        double _glyphSizeBackup;
        double _labelFontSizeBackup;
        HemisphereType _plotHemisphereBackup;
        double _arrowMagnitudeMaxValBackup;
        double _arrowMagintudeMinValBackup;
        bool _arrowMagitudeAutoSizeBackup;

        /// <summary>
        /// Passing the field's current value back through PlotStyle is not a no-op: the setter sets
        /// the Browsable flags for the starting style before the grid first sees the object. The
        /// property names here and in PlotStyle are literal strings, so renaming one of those
        /// properties means updating the strings too.
        /// </summary>
        public VectorPlot()
        {
            PlotStyle = _plotStyle;
            this.SetAttribute<BrowsableAttribute>("GlyphSize", true, "browsable");
        }

        [Browsable(false)]
        [XmlAttribute(AttributeName = "LineColour")]
        public string LineColour
        {
            get
            {
                return _lineColorInString;
            }
            set
            {
                // This check ends the mutual update with LineColourInColor. Setting "#FF000000"
                // stores the text, converts it to a Color and calls that setter, which stores the
                // Color and assigns ConvertToString's result back here. An equal string returns at
                // once; if the text differs, it replaces the stored text, and the Color check then
                // stops the loop.
                if (_lineColorInString == value)
                    return;

                _lineColorInString = value;
                LineColourInColor = _lineColorInString.ConvertToColor();
            }
        }

        /// <summary>
        /// Grid-facing form of LineColour; XmlIgnore keeps it out of the XML because the string
        /// property already carries the value.
        /// </summary>
        [Category("Plot")]
        [Browsable(true)]
        [DisplayName("Line Colour")]
        [PropertyOrder(1)]
        [XmlIgnore]
        public Color LineColourInColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                if (_lineColor == value)
                    return;

                _lineColor = value;
                LineColour = _lineColor.ConvertToString();
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the property grid refresh every property after a change, so
        /// the Browsable flags set in the setter show up straight away.
        /// </summary>
        [Category("Plot")]
        [DisplayName("Plot Style")]
        [PropertyOrder(2)]
        [XmlAttribute(AttributeName = "PlotStyle")]
        [RefreshProperties(RefreshProperties.All)]
        public virtual VectorPlotType PlotStyle
        {
            get
            {
                return _plotStyle;
            }
            // No equality check here, so every assignment, whether from the constructor, XML
            // loading or Rollback, reapplies the flags. LineColourInColor and GlyphSize are always
            // made visible; WindBarb and ScaledArrow then show LineThickness and hide
            // PlotFillColourInColor, while Pointer does the reverse. A style not listed in the
            // switch leaves those two flags as the previous assignment set them.
            set
            {
                _plotStyle = value;
                this.SetAttribute<BrowsableAttribute>("LineColourInColor", true, "browsable");
                this.SetAttribute<BrowsableAttribute>("GlyphSize", true, "browsable");
                switch(_plotStyle) 
                {
                    case VectorPlotType.WindBarb:
                        {
                            this.SetAttribute<BrowsableAttribute>("PlotFillColourInColor", false, "browsable");
                            this.SetAttribute<BrowsableAttribute>("LineThickness", true, "browsable");
                            break;
                        }
                    case VectorPlotType.Pointer:
                        {
                            this.SetAttribute<BrowsableAttribute>("PlotFillColourInColor", true, "browsable");
                            this.SetAttribute<BrowsableAttribute>("LineThickness", false, "browsable");
                            break;
                        }
                    case VectorPlotType.ScaledArrow:
                        {
                            this.SetAttribute<BrowsableAttribute>("PlotFillColourInColor", false, "browsable");
                            this.SetAttribute<BrowsableAttribute>("LineThickness", true, "browsable");
                            break;
                        }
                }
            }
        }

        [Category("Plot")]
        [DisplayName("Plot Rotation Point")]
        [PropertyOrder(3)]
        [XmlAttribute(AttributeName = "RotatePoint")]
        public VectorPlotRotateType RotatePoint { get; set; }

        /// <summary>
        /// These two keys are the only link to the data sources written to XML, and
        /// GetDataSourceKeys returns them; both start null until set.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "DirectionDataSourceKey")]
        public string DirectionDataSourceKey { get; set; }

        [Browsable(false)]
        [XmlAttribute(AttributeName = "MagnitudeDataSourceKey")]
        public string MagnitudeDataSourceKey { get; set; }

        /// <summary>
        /// Hidden from the grid despite its category and display attributes, and neither serialised
        /// nor saved by BackupData.
        /// </summary>
        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Direction DataSource")]
        [PropertyOrder(1)]
        [XmlIgnore]
        [ExpandableObject]
        public MintakaDataSource DirectionDataSource
        {
            get { return _directionDataSource; }
            set { _directionDataSource = value; }
        }

        [Browsable(false)]
        [Category("Developer Settings")]
        [DisplayName("Magnitude Data Source Key")]
        [PropertyOrder(2)]
        [XmlIgnore]
        [ExpandableObject]
        public MintakaDataSource MagnitudeDataSource
        {
            get { return _magnitudeDataSource; }
            set { _magnitudeDataSource = value; }
        }

        [Category("Plot")]
        [DisplayName("Plot Rotation Type")]
        [PropertyOrder(4)]
        [XmlAttribute(AttributeName = "DirectionType")]
        public VectorPlotDirectionType DirectionType { get; set; }

        /// <summary>
        /// Same paired string and Color pattern as LineColour, with equality checks in both setters
        /// stopping the mutual updates.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "ArrowFillColour")]
        public string ArrowFillColour
        {
            get
            {
                return _arrowFillColorInString;
            }
            set
            {
                if (_arrowFillColorInString == value)
                    return;

                _arrowFillColorInString = value;
                ArrowFillColourInColor = _arrowFillColorInString.ConvertToColor();
            }
        }

        [Category("Plot")]
        [DisplayName("Arrow Fill Colour")]
        [PropertyOrder(9)]
        [XmlIgnore]
        public Color ArrowFillColourInColor
        {
            get
            {
                return _arrowFillColor;
            }
            set
            {
                if (_arrowFillColor == value)
                    return;

                _arrowFillColor = value;
                ArrowFillColour = _arrowFillColor.ConvertToString();
            }
        }

        /// <summary>
        /// Same pattern for the plot fill colour; its Color form is the property PlotStyle hides
        /// for WindBarb and ScaledArrow and shows for Pointer.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute(AttributeName = "PlotFillColour")]
        public string PlotFillColour
        {
            get
            {
                return _plotFillColorInString;
            }
            set
            {
                if (_plotFillColorInString == value)
                    return;

                _plotFillColorInString = value;
                PlotFillColourInColor = _plotFillColorInString.ConvertToColor();
            }
        }

        [Category("Plot")]
        [Browsable(true)]
        [DisplayName("Plot Fill Colour")]
        [PropertyOrder(10)]
        [XmlIgnore]
        public Color PlotFillColourInColor
        {
            get
            {
                return _plotFillColor;
            }
            set
            {
                if (_plotFillColor == value)
                    return;

                _plotFillColor = value;
                PlotFillColour = _plotFillColor.ConvertToString();
            }
        }

        /// <summary>
        /// Browsable(true) is only the starting flag; PlotStyle's setter changes it at run time and
        /// hides this property for Pointer.
        /// </summary>
        [Category("Plot")]
        [Browsable(true)]
        [DisplayName("Line Thickness")]
        [PropertyOrder(5)]
        [XmlAttribute(AttributeName = "LineThickness")]
        public long LineThickness { get; set; } = 2;

        [Category("Plot")]
        [DisplayName("Label")]
        [PropertyOrder(6)]
        [XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; } = "";

        [Category("Plot")]
        [DisplayName("Magnitude Label")]
        [PropertyOrder(7)]
        [XmlAttribute(AttributeName = "MagnitudeLabel")]
        public string MagnitudeLabel { get; set; } = "";

        [Category("Plot")]
        [DisplayName("Direction Label")]
        [PropertyOrder(8)]
        [XmlAttribute(AttributeName = "DirectionLabel")]
        public string DirectionLabel { get; set; } = "";

        [Category("Plot")]
        [Browsable(true)]
        [DisplayName("Glyph Size")]
        [PropertyOrder(11)]
        [XmlAttribute(AttributeName = "GlyphSize")]
        public double GlyphSize { get; set; } = 20.0;

        [Category("Plot")]
        [DisplayName("Label Font Size")]
        [PropertyOrder(12)]
        [XmlAttribute(AttributeName = "LabelFontSize")]
        public double LabelFontSize { get; set; } = 11.0;

        [Category("Plot")]
        [DisplayName("Plot Hemisphere")]
        [PropertyOrder(13)]
        [XmlAttribute(AttributeName = "PlotHemisphere")]
        public HemisphereType PlotHemisphere { get; set; } = HemisphereType.Southern;

        [Category("Plot")]
        [DisplayName("Arrow Plot Auto Size")]
        [PropertyOrder(14)]
        [XmlAttribute(AttributeName = "ArrowMagnitudeAutoSize")]
        public bool ArrowMagnitudeAutoSize { get; set; } = true;

        [Category("Plot")]
        [DisplayName("Arrow Plot Maximum Value")]
        [PropertyOrder(15)]
        [XmlAttribute(AttributeName = "ArrowMagnitudeMaxVal")]
        public double ArrowMagnitudeMaxVal { get; set; } = 50;

        [Category("Plot")]
        [DisplayName("Arrow Plot Minimum Value")]
        [PropertyOrder(16)]
        [XmlAttribute(AttributeName = "ArrowMagnitudeMinVal")]
        public double ArrowMagnitudeMinVal { get; set; } = 0;

        /// <summary>
        /// Always returns exactly two entries, with the direction key first and the magnitude key
        /// second, built fresh on each call; an unset key appears as a null entry rather than being
        /// left out.
        /// </summary>
        public override List<string> GetDataSourceKeys()
        {
            return new List<string>()
            {
                DirectionDataSourceKey,
                MagnitudeDataSourceKey,
            };
        }

        /// <summary>
        /// Calls the base snapshot first, then copies this class's editable values into the backup
        /// fields. Colours are saved in their Color form, because the string forms follow from them
        /// on restore. The data source keys and objects are not part of the snapshot, so Rollback
        /// leaves them as they are.
        /// </summary>
        public override void BackupData()
        {
            base.BackupData();
            _lineColorBackup = LineColourInColor;
            _arrowFillColorBackup = ArrowFillColourInColor;
            _plotFillColorBackup = PlotFillColourInColor;
            _plotStyleTypeBackup = PlotStyle;
            _rotatePointBackup = RotatePoint;
            _lineThicknessBackup = LineThickness;
            _directionTypeBackup = DirectionType;
            _labelBackup = Label;
            _magnitudeLabelBackup = MagnitudeLabel;
            _directionlabelBackup = DirectionLabel;
            _glyphSizeBackup = GlyphSize;
            _labelFontSizeBackup = LabelFontSize;
            _plotHemisphereBackup = PlotHemisphere;
            _arrowMagintudeMinValBackup = ArrowMagnitudeMinVal;
            _arrowMagnitudeMaxValBackup = ArrowMagnitudeMaxVal;
            _arrowMagitudeAutoSizeBackup = ArrowMagnitudeAutoSize;
        }

        /// <summary>
        /// Restores through the public setters rather than the fields, so each colour's string form
        /// is regenerated and PlotStyle reapplies its Browsable flags. Without an earlier
        /// BackupData the backup fields still hold defaults, so this would set each colour to
        /// default(Color) with all channels zero, LineThickness and GlyphSize to 0 and the labels
        /// to null.
        /// </summary>
        public override void Rollback()
        {
            base.Rollback();
            LineColourInColor       = _lineColorBackup;
            ArrowFillColourInColor  = _arrowFillColorBackup;
            PlotFillColourInColor   = _plotFillColorBackup;
            PlotStyle               = _plotStyleTypeBackup;
            RotatePoint             = _rotatePointBackup;
            LineThickness           = _lineThicknessBackup;
            DirectionType           = _directionTypeBackup;
            Label                   = _labelBackup;
            MagnitudeLabel          = _magnitudeLabelBackup;
            DirectionLabel          = _directionlabelBackup;
            GlyphSize               = _glyphSizeBackup;
            LabelFontSize           = _labelFontSizeBackup;
            PlotHemisphere          = _plotHemisphereBackup;
            ArrowMagnitudeMaxVal    = _arrowMagnitudeMaxValBackup;
            ArrowMagnitudeMinVal    = _arrowMagintudeMinValBackup;
            ArrowMagnitudeAutoSize  = _arrowMagitudeAutoSizeBackup;
        }
    }
}
