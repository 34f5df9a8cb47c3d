/*
 * XML state shared by the grouped and forecast table models: product class and id, time settings
 * and the hourly flag, each written as an element under a GroupedTableSerializableData root.
 */
using System;
using System.Xml.Serialization;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

[Serializable]
[XmlRoot("GroupedTableSerializableData")]
public class GroupedTableSerializableData : SerializableProperties<GroupedTableSerializableData>
{
    [XmlElement]
    public string ProductClass { get; set; }
    [XmlElement]
    public long ProductId { get; set; }
    [XmlElement]
    public TemporalAction TemporalInfo { get; set; }
    [XmlElement]
    public bool IsHourly { get; set; }
}
