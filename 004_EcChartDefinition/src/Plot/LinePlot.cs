/*
 * Describes a line plot by adding a marker fill colour, line and marker styles, a marker size and
 * an accumulate flag to the single-numeric plot settings. The marker fill colour is held twice: as
 * a hex string that goes to XML and as a WPF Color that the property grid edits. Each of the two
 * setters updates the other. BackupData and Rollback extend the base chain, so one snapshot taken
 * before editing restores both these values and those the base classes keep.
 */
using Dalveno.EcoConnect.EcoConnectFoundation;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [XmlRoot(ElementName = "LinePlot")]
    [DisplayName("Line Plot")]
    public class LinePlot : SingleNumericPlot
    {
        /// <summary>
        /// XML form of the marker fill colour; it starts as the default white string, and the Color
        /// field below starts as the default white Color.
        /// </summary>
        private string _markerFillColorInString = PlotDefaultValue.WhiteColorInString;
        /// <summary>
        /// The Color is left out of binary serialization while the string field is kept; the Color
        /// is rebuilt from the string through the setters.
        /// </summary>
        [NonSerialized]
        private Color _markerFillColor = PlotDefaultValue.WhiteColor;
        // Backing variables for the properties
        private Color _markerFillColorBackup;
        private LineStyleType _lineStyletypeBackup;
        private Int64 _markerSizeBackup;
        private MarkerStyleType _markerStyleBackup;

        [Browsable(false)]
        [XmlAttribute("MarkerFillColour")]
        public string MarkerFillColour
        {
            get
            {
                return _markerFillColorInString;
            }
            set
            {
                // Returning on unchanged text ends the round trip: this setter converts to a
                // Color, and the Color setter converts back and calls in here again.
                if (_markerFillColorInString == value)
                {
                    return;
                }
                _markerFillColorInString = value;
                // Pushing the parsed value through the Color property keeps the grid-facing colour
                // in step with text read from XML.
                MarkerFillColourInColor = _markerFillColorInString.ConvertToColor();
            }
        }

        [Category("Plot")]
        [DisplayName("Marker Fill Colour")]
        [PropertyOrder(2)]
        [XmlIgnore]
        public Color MarkerFillColourInColor
        {
            get
            {
                return _markerFillColor;
            }
            set
            {
                // Returning on an unchanged Color means assigning the current value does not
                // convert and write the string again.
                if (_markerFillColor == value)
                {
                    return;
                }
                _markerFillColor = value;
                MarkerFillColour = _markerFillColor.ConvertToString();
            }
        }


        [Category("Plot")]
        [DisplayName("Line Type")]
        [PropertyOrder(4)]
        [XmlAttribute("LineType")]
        public LineStyleType LineType
        {
            get;
            set;
        }

        [Category("Plot")]
        [DisplayName("Marker Style")]
        [PropertyOrder(5)]
        [XmlAttribute("MarkerStyle")]
        public MarkerStyleType MarkerStyle
        {
            get;
            set;
        }

        [Category("Plot")]
        [DisplayName("Marker Size")]
        [PropertyOrder(6)]
        [XmlAttribute("MarkerSize")]
        public Int64 MarkerSize
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden from the grid but written to XML; BackupData does not capture it, so Rollback
        /// leaves it as it is.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute("AccumulateValues")]
        public bool AccumulateValues
        {
            get;
            set;
        }

        public override void BackupData()
        {
            // The base call runs first, so the single-numeric, numeric and common plot values are
            // captured along with the fields added here.
            base.BackupData();
            _markerFillColorBackup = MarkerFillColourInColor;
            _lineStyletypeBackup = LineType;
            _markerSizeBackup = MarkerSize;
            _markerStyleBackup = MarkerStyle;
        }

        public override void Rollback()
        {
            base.Rollback();
            // Restoring through the Color property also rewrites the MarkerFillColour string.
            MarkerFillColourInColor = _markerFillColorBackup;
            LineType = _lineStyletypeBackup;
            MarkerSize = _markerSizeBackup;
            MarkerStyle = _markerStyleBackup;
        }
    }
}
