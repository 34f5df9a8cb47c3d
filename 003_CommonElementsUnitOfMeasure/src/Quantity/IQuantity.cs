/*
 * Describes a measurable quantity: its name and description, a default unit, lists of other units,
 * and flags for accumulation and enumerated integer values.
 */
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
	public interface IQuantity
	{
		string Name { get; }
		string Description { get; }
		IUnit DefaultUnit { get; }
		IList<IUnit> AlternativeUnits { get; }
		IList<IUnit> AvailableUnits { get; }

		bool IsAccumulation { get; }
		bool IsEnumeratedIntQualitativeQuantity { get; }
	}
}
