/*
 * A numeric axis whose scale is split into named, coloured ranges, holding colour swatch bar plots
 * and plimsol lines. AxisRangeItem adds nothing to SwatchColourValueRange; it gives the range
 * items their own XML element and display name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EcChartDefinition.Plot;

namespace EcChartDefinition.Axis
{
    [Serializable]
    [DisplayName("Named Range Axis")]
    [System.Xml.Serialization.XmlRoot(ElementName = "NamedRangeNumericAxis")]
    public class NamedRangeNumericAxis : BasicNumericAxis
    {
        /// <summary>
        /// XmlArrayItem names the element that each list item is written as.
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlArrayItem("ColourSwatchBarPlot", typeof(ColourSwatchBarPlot))]
        public List<ColourSwatchBarPlot> Plots { get; set; } = new List<ColourSwatchBarPlot>();

        [Browsable(false)]
        [System.Xml.Serialization.XmlArrayItem("PlimsolLine", typeof(PlimsolLine))]
        public List<PlimsolLine> PlimsolLines { get; set; } = new List<PlimsolLine>();

        [Category("Scale")]
        [DisplayName("Named Ranges")]
        [System.Xml.Serialization.XmlArrayItem("AxisRangeItem", typeof(AxisRangeItem))]
        public List<AxisRangeItem> RangeItems { get; set; } = new List<AxisRangeItem>();

        /// <summary>
        /// Only the swatch bar plots are returned; plimsol lines stay out of FindPlots.
        /// </summary>
        public override IEnumerable<Plot.Plot> FindPlots()
        {
            return Plots;
        }
    }

    // A named band of the axis scale: label, colour and limits
    [Serializable]
    [DisplayName("Axis Range Item")]
    [System.Xml.Serialization.XmlRoot(ElementName = "AxisRangeItem")]
    public class AxisRangeItem : SwatchColourValueRange
    {
    }
}
