/*
 * Describes a unit of measure: its names and symbol, the quantity it belongs to, converters to a
 * default or given unit, and a compatibility check.
 */
using CommonElements.UnitOfMeasure.Conversion;
using CommonElements.UnitOfMeasure.Quantity;

namespace CommonElements.UnitOfMeasure.Unit
{
	public interface IUnit
	{
		string NameSingular { get; }
		string NamePlural { get; }
		string Description { get; }
		string Symbol { get; }

		IQuantity Quantity { get; }

		UnitConverter ToDefaultConverter { get; }

		UnitConverter GetConverterTo(IUnit targetUnit);

		bool IsCompatible(IUnit targetUnit);
	}
}
