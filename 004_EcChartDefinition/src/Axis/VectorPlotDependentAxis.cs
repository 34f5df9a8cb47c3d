/*
 * An axis for vector plots, keeping plain and colour-bin-scaled vector plots in one XML list, with
 * each element name mapped to its type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EcChartDefinition.Plot.Vector;

namespace EcChartDefinition.Axis
{
    [Serializable]
    [DisplayName("Vector Axis")]
    [System.Xml.Serialization.XmlRoot(ElementName = "VectorPlotDependentAxis")]
    public class VectorPlotDependentAxis : DependentAxis
    {
        [Browsable(false)]
        [System.Xml.Serialization.XmlArrayItem("VectorPlot", typeof(VectorPlot))]
        [System.Xml.Serialization.XmlArrayItem("ColourBinScaledVectorPlot", typeof(ColourBinScaledVectorPlot))]
        public List<VectorPlot> Plots { get; set; } = new List<VectorPlot>();

        /// <summary>
        /// Returns the Plots list itself rather than a copy.
        /// </summary>
        public override IEnumerable<Plot.Plot> FindPlots()
        {
            return Plots;
        }
    }
}
