/*
 * A measure used as a product's domain or range. It holds a physical property name and a measure
 * name, and a unit object is looked up from the two.
 */
using System.Runtime.Serialization;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Unit;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    [DataContract(Name = "measure")]
    public class ProductMeasure
    {
        [DataMember(Name = "id")]
        public long Id { get; set; }

        [DataMember(Name = "physicalPropertyName")]
        public string PhysicalPropertyName { get; set; }

        [DataMember(Name = "actualMeasureName")]
        public string MeasureName { get; set; }

        /// <summary>
        /// Not a DataMember, so after deserialization Units stays unset until ReloadUnits looks it
        /// up from the two names.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IUnit Units { get; set; }

        /// <summary>
        /// Re-define type of units based on physical property name - so to treat e.g. Current (mA) as Current on load via web service
        /// </summary>
        public virtual void ReloadUnits()
        {
            Units = UnitHelper.FindUnitForMeasure(PhysicalPropertyName, MeasureName);
        }

        public virtual string GetDebugString()
        {
            return "";
        }
    }
}
