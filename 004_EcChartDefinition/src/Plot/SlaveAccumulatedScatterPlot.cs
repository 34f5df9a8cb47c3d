/*
 * Adds one setting to the scatter plot, a key written as the AccumulationMasterPlotKey XML
 * attribute.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using EcChartDefinition.Resources;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [XmlRoot(ElementName = "SlaveAccumulatedScatterPlot")]
    [DisplayName("Slave Accumulated Scatter Plot")]
    public class SlaveAccumulatedScatterPlot : ScatterPlot
    {
        /// <summary>
        /// Starts as an empty string rather than null, and is not part of the inherited BackupData
        /// snapshot.
        /// </summary>
        [XmlAttribute(AttributeName = "AccumulationMasterPlotKey")]
        public string AccumulationMasterPlotKey
        { get; set; }
           = "";
    }
}
