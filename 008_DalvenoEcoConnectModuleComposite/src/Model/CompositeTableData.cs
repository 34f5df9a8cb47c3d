/*
 * Describes a composite table as XML: the CompositeTable root carries a render timezone, a
 * background, optional default settings and lists of data sources, resources and input parameters,
 * with each data source binding a product id to its display and ordering options.
 */
using EcChartDefinition.Arguments;
using EcChartDefinition.Resources;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Model;

[System.Serializable]
[XmlRoot("CompositeTable")]
public class CompositeTableData
{
    [XmlElement(ElementName = "RenderTimezone")]
    public string RenderTimezone { get; set; } = "Pacific/Auckland";

    [XmlAttribute(AttributeName = "Background")]
    public string Background { get; set; } = "#FFF8F8FF";

    /// <summary>
    /// Stays null unless a DefaultSettings element is present, so readers must check for null.
    /// </summary>
    public Settings DefaultSettings { get; set; } = null;

    [XmlArrayItem("CompositeTableDataSource", typeof(CompositeTableDataSource))]
    public List<CompositeTableDataSource> DataSources { get; set; } = new List<CompositeTableDataSource>();

    /// <summary>
    /// List items are read and written only as FontStyle elements.
    /// </summary>
    [XmlArrayItem("FontStyle", typeof(FontStyle))]
    public List<Resource> Resources { get; set; } = new List<Resource>();

    public List<InputParam> InputParams { get; set; } = new List<InputParam>();
}

[XmlRoot(ElementName = "CompositeTableDataSource")]
public class CompositeTableDataSource
{
    [XmlAttribute(AttributeName = "Key")]
    public string Key { get; set; }

    [XmlAttribute(AttributeName = "OrderIndex")]
    public int OrderIndex { get; set; }

    [XmlAttribute(AttributeName = "ProductId")]
    public long ProductId { get; set; }

    [XmlAttribute(AttributeName = "DisplayName")]
    public string DisplayName { get; set; }

    [XmlAttribute(AttributeName = "UnitOfMeasure")]
    public string UnitOfMeasure { get; set; }

    [XmlAttribute(AttributeName = "ShowDaily")]
    public bool ShowDaily { get; set; }

    [XmlAttribute(AttributeName = "MinColorValue")]
    public int MinColorValue { get; set; }

    /// <summary>
    /// The C# name differs from the XML attribute, which is ValueRenderFormat.
    /// </summary>
    [XmlAttribute(AttributeName = "ValueRenderFormat")]
    public string ValueFormat { get; set; }

    public EcoConnectProductSvc.Models.ProductData ProductData { get; set; }
}
