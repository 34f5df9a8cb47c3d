/*
 * Supplies the five ordered members of an enumerated unit, pairing the integer data values 1 to 5
 * with their display labels, for the base definition built around a related unit.
 */
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Enumerations
{
	public class FDCEnumDefinition : EnumeratedUnitDefinition
	{
		public FDCEnumDefinition(IUnit relatedUnit) : base(relatedUnit)
		{
		}

		public override void InitialiseMembers()
		{
			this.Members.Add(new EnumInstance { DataValue = 1, DisplayValue = "Low" });
			this.Members.Add(new EnumInstance { DataValue = 2, DisplayValue = "Moderate" });
			this.Members.Add(new EnumInstance { DataValue = 3, DisplayValue = "High" });
			this.Members.Add(new EnumInstance { DataValue = 4, DisplayValue = "Very High" });
			this.Members.Add(new EnumInstance { DataValue = 5, DisplayValue = "Extreme" });
		}
	}
}
