/*
 * Describes a plimsol line: a single-numeric plot with label font settings, a line type, a label
 * inset margin, a shading choice and an optional constant value. Every setting is a plain
 * auto-property written as an XML attribute. The class has no BackupData or Rollback override, so
 * only the values kept by SingleNumericPlot and its bases are snapshotted.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using EcChartDefinition.Resources;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace EcChartDefinition.Plot
{
    [Serializable]
    [XmlRoot(ElementName = "PlimsolLine")]
    [DisplayName("Plimsol Line")]
    public class PlimsolLine : SingleNumericPlot
    {
        /// <summary>
        /// Font name and size default to Segoe UI at 11 and are hidden from the property grid, so
        /// they are changed through XML or code rather than the grid.
        /// </summary>
        [Browsable(false)]
        [XmlAttribute("FontName")]
        public string FontName
        {
            get;
            set;
        } = "Segoe UI";

        [Browsable(false)]
        [XmlAttribute("FontSize")]
        public Int64 FontSize
        {
            get;
            set;
        } = 11;

        /// <summary>
        /// Carries no Browsable, Category or DisplayName attribute, so nothing here hides it from
        /// the property grid.
        /// </summary>
        [XmlAttribute("FontWeight")]
        public FontWeightType FontWeight
        {
            get;
            set;
        }

        /// <summary>
        /// The flag and the value are stored separately; neither setter reads or changes the other.
        /// </summary>
        [Category("Display")]
        [DisplayName("Use constant value")]
        [PropertyOrder(10)]
        [XmlAttribute("IsConstant")]
        public bool IsConstant
        {
            get;
            set;
        }

        [Category("Display")]
        [DisplayName("Constant value")]
        [PropertyOrder(11)]
        [XmlAttribute("ConstantValue")]
        public double ConstantValue
        {
            get;
            set;
        }

        [Category("Plot")]
        [DisplayName("Line Type")]
        [PropertyOrder(4)]
        [XmlAttribute(AttributeName = "LineType")]
        public LineStyleType LineType
        {
            get;
            set;
        }

        [Category("Display")]
        [DisplayName("Label inset margin")]
        [PropertyOrder(12)]
        [XmlAttribute("LabelMarginPels")]
        public Int64 LabelMarginPels
        {
            get;
            set;
        }

        [Category("Display")]
        [DisplayName("Shading")]
        [PropertyOrder(13)]
        [XmlAttribute("Shading")]
        public PlimsolLineShadingType PlimsolLineShading
        {
            get;
            set;
        }
    }
}
