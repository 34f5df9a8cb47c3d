/*
 * An axis for swatch-style plots, holding opacity plots and colour swatch plots in one list that
 * FindPlots returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EcChartDefinition.Plot;

namespace EcChartDefinition.Axis
{
    [Serializable]
    [DisplayName("Swatch Axis")]
    [System.Xml.Serialization.XmlRoot(ElementName = "SwatchPlotAxis")]
    public class SwatchPlotAxis : DependentAxis
    {
        // ColourSwatchPlot's XmlRoot repeats SwatchPlot's, so the items are named here
        [Browsable(false)]
        [System.Xml.Serialization.XmlArrayItem("OpacityPlot", typeof(OpacityPlot))]
        [System.Xml.Serialization.XmlArrayItem("ColourSwatchPlot", typeof(ColourSwatchPlot))]
        public List<SwatchPlot> Plots { get; set; } = new List<SwatchPlot>();

        /// <summary>
        /// Returns the list itself, so callers see later changes to Plots.
        /// </summary>
        public override IEnumerable<Plot.Plot> FindPlots()
        {
            return Plots;
        }
    }
}
