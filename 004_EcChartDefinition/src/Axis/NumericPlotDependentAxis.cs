/*
 * A numeric axis for line, bar, scatter, band and box plots, with scale settings edited in the
 * property grid under Scale and stored as XML attributes. The initial values act as defaults
 * because XmlSerializer leaves them in place when an attribute is absent. So an axis with none of
 * these attributes reads as auto-scaled and linear, with major ticks every 10, minor ticks every 5
 * and a log base of 10.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EcChartDefinition.Plot;

namespace EcChartDefinition.Axis
{
    [Serializable]
    [DisplayName("Numeric Axis")]
    [System.Xml.Serialization.XmlRoot(ElementName = "NumericPlotDependentAxis")]
    public class NumericPlotDependentAxis : BasicNumericAxis
    {
        [Category("Scale")]
        [DisplayName("Auto Scale")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(1)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "AutoScale")]
        public bool AutoScale { get; set; } = true;

        [Category("Scale")]
        [DisplayName("Major Tick Interval")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(4)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "MajorTickInterval")]
        public double MajorTickInterval { get; set; } = 10;

        [Category("Scale")]
        [DisplayName("Minor Tick Interval")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(5)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "MinorTickInterval")]
        public double MinorTickInterval { get; set; } = 5;

        [Category("Scale")]
        [DisplayName("Logarithmic")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(6)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsLog")]
        public bool IsLog { get; set; }

        [Category("Scale")]
        [DisplayName("Log Base")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(7)]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "LogBase")]
        public long LogBase { get; set; } = 10;

        /// <summary>
        /// Each XmlArrayItem maps an element name to a concrete plot type. XmlSerializer cannot
        /// write or read a NumericPlot subclass that is not listed here, so a new plot type needs
        /// its own entry.
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlArrayItem("LinePlot", typeof(LinePlot))]
        [System.Xml.Serialization.XmlArrayItem("VerticalBarPlot", typeof(VerticalBarPlot))]
        [System.Xml.Serialization.XmlArrayItem("ScatterPlot", typeof(ScatterPlot))]
        [System.Xml.Serialization.XmlArrayItem("SlaveAccumulatedScatterPlot", typeof(SlaveAccumulatedScatterPlot))]
        [System.Xml.Serialization.XmlArrayItem("HighLowBandPlot", typeof(HighLowBandPlot))]
        [System.Xml.Serialization.XmlArrayItem("VerticalBoxPlot", typeof(VerticalBoxPlot))]
        public List<NumericPlot> Plots { get; set; } = new List<NumericPlot>();

        /// <summary>
        /// Plimsol lines are kept apart from Plots and are not returned by FindPlots.
        /// </summary>
        [Browsable(false)]
        [System.Xml.Serialization.XmlArrayItem("PlimsolLine", typeof(PlimsolLine))]
        public List<PlimsolLine> PlimsolLines { get; set; } = new List<PlimsolLine>();

        /// <summary>
        /// Gives the NumericPlot list to callers through the base Plot type.
        /// </summary>
        public override IEnumerable<Plot.Plot> FindPlots()
        {
            return Plots;
        }
    }
}
