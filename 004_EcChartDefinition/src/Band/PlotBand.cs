/*
 * Defines one band of a chart plot: its background, border and sizing flags, plus the axes,
 * temporal markers and value scrubber placed in it, all saved through XmlSerializer. Background
 * and border colour each have a string form written to XML and a Color form edited in the property
 * grid. Paired setters copy a change from one form to the other and stop once both match. The axis
 * and marker lists hold mixed subtypes, and XmlArrayItem attributes map each element name to a
 * concrete type so such a list survives a save and load.
 */
using Dalveno.EcoConnect.EcoConnectFoundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace EcChartDefinition.Band
{
    [Serializable]
    [DisplayName("Plot Band")]
    [System.Xml.Serialization.XmlRoot(ElementName = "PlotBand")]
    public class PlotBand : ChartVisual
    {
        /// <summary>
        /// The string colour fields are what XmlSerializer writes; the NonSerialized Color fields
        /// hold the copies the grid edits.
        /// </summary>
        private string _plotRegionBackgroundInString = Plot.PlotDefaultValue.WhiteColorInString;

        [NonSerialized]
        private Color _plotRegionBackgourdInColor = Plot.PlotDefaultValue.WhiteColor;

        private string _borderBrushInString = Plot.PlotDefaultValue.TransparentColorInString;

        [NonSerialized] 
        private Color _borderBrushInColor;

        [Category("Settings")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "BorderThickness")]
        public long BorderThickness { get; set; } = 1;

        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "PlotRegionBackground")]
        public string PlotRegionBackground
        {
            get => _plotRegionBackgroundInString;
            set
            {
                // The equality check ends the exchange with PlotRegionBackgroundInColor, whose
                // setter assigns this property back with the converted string.
                if (_plotRegionBackgroundInString == value)
                {
                    return;
                }
                _plotRegionBackgroundInString = value;
                PlotRegionBackgroundInColor = _plotRegionBackgroundInString.ConvertToColor();
            }
        }

        [Browsable(false)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "BorderBrush")]
        public string BorderBrush
        {
            get => _borderBrushInString;
            set
            {
                if (_borderBrushInString == value)
                {
                    return;
                }
                _borderBrushInString = value;
                BorderBrushInColor = _borderBrushInString.ConvertToColor();
            }
        }

        [Category("Settings")]
        [DisplayName("Background")]
        [System.Xml.Serialization.XmlIgnore]
        public Color PlotRegionBackgroundInColor
        {
            get => _plotRegionBackgourdInColor;
            set
            {
                if (_plotRegionBackgourdInColor == value)
                {
                    return;
                }
                _plotRegionBackgourdInColor = value;
                PlotRegionBackground = _plotRegionBackgourdInColor.ConvertToString();
            }
        }

        [Category("Settings")]
        [DisplayName("Border Brush")]
        [System.Xml.Serialization.XmlIgnore]
        public Color BorderBrushInColor
        {
            get => _borderBrushInColor;
            set
            {
                if (_borderBrushInColor == value)
                {
                    return;
                }
                _borderBrushInColor = value;
                BorderBrush = _borderBrushInColor.ConvertToString();
            }
        }

        [Category("Settings")]
        [DisplayName("Is Fixed Height")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsFixedHeight")]
        public bool IsFixedHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 100 and is saved whether or not IsFixedHeight is set.
        /// </summary>
        [Category("Settings")]
        [DisplayName("Fixed Height")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "FixedHeight")]
        public long FixedHeight
        {
            get;
            set;
        } = 100;

        [Category("Settings")]
        [DisplayName("Is Spacer")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsSpacer")]
        public bool IsSpacer
        {
            get;
            set;
        } = false;

        [Category("Settings")]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Weight")]
        public long Weight
        {
            get;
            set;
        } = 1;

        /// <summary>
        /// Each XmlArrayItem pairs an element name with a DependentAxis subtype; an axis of any
        /// other subtype cannot be written or read by XmlSerializer through this list.
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlArrayItem("VectorPlotDependentAxis", typeof(EcChartDefinition.Axis.VectorPlotDependentAxis))]
        [System.Xml.Serialization.XmlArrayItem("NumericPlotDependentAxis", typeof(EcChartDefinition.Axis.NumericPlotDependentAxis))]
        [System.Xml.Serialization.XmlArrayItem("SwatchPlotAxis", typeof(EcChartDefinition.Axis.SwatchPlotAxis))]
        [System.Xml.Serialization.XmlArrayItem("NamedRangeNumericAxis", typeof(EcChartDefinition.Axis.NamedRangeNumericAxis))]
        public List<EcChartDefinition.Axis.DependentAxis> Axes
        {
            // Starts as an empty list, so callers can add to it without a null check unless null
            // is assigned.
            get;
            set;
        } = new List<EcChartDefinition.Axis.DependentAxis>();

        /// <summary>
        /// Same element-name mapping, here for the three TemporalMarker subtypes.
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlArrayItem("NowMarker", typeof(EcChartDefinition.Decorators.NowMarker))]
        [System.Xml.Serialization.XmlArrayItem("TimeMarker", typeof(EcChartDefinition.Decorators.TimeMarker))]
        [System.Xml.Serialization.XmlArrayItem("IntervalMarker", typeof(EcChartDefinition.Decorators.IntervalMarker))]
        public List<EcChartDefinition.Decorators.TemporalMarker> TemporalMarkers
        {
            get;
            set;
        } = new List<EcChartDefinition.Decorators.TemporalMarker>();

        /// <summary>
        /// A single optional element; it stays null when the XML has no ValueScrubber element and
        /// nothing sets it.
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlElement(ElementName = "ValueScrubber")]
        public EcChartDefinition.Decorators.ValueScrubber ValueScrubber
        {
            get;
            set;
        }

    }


}
