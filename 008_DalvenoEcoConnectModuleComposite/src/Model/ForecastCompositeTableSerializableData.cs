/*
 * Serializes a forecast composite table's product class, product id and temporal action as XML
 * elements under the ForecastCompositeTableSerializableData root, with the base class typed on
 * this class.
 */
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using System.Xml.Serialization;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Model;

[XmlRoot("ForecastCompositeTableSerializableData")]
public class ForecastCompositeTableSerializableData : SerializableProperties<ForecastCompositeTableSerializableData>
{
    [XmlElement]
    public string ProductClass { get; set; }

    [XmlElement]
    public long ProductId { get; set; }

    [XmlElement]
    public TemporalAction TemporalInfo { get; set; }
}
