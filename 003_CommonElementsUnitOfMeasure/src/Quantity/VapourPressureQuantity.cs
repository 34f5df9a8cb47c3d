/*
 * Holds the units for the vapour pressure quantity. Two internal setters fill the fields:
 * AddAlternativeUnit appends to a list and SetDefaultUnit replaces a single default. Both accept
 * only a Unit<VapourPressureQuantity> and throw ArgumentException for any other type or null. The
 * public properties expose the result as IUnit values.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of vapour pressure (E.g. millibar).
    /// </summary>
    public class VapourPressureQuantity : Quantity
    {
        /// <summary>
        /// Internal, so assembly code can also modify it directly and skip the type test in
        /// AddAlternativeUnit.
        /// </summary>
        internal List<Unit<VapourPressureQuantity>> _alternativeUnits = new List<Unit<VapourPressureQuantity>>();

        internal Unit<VapourPressureQuantity> _defaultUnit { get; set; }

        internal VapourPressureQuantity() : base("VapourPressure", "Quantity representing Vapour Pressure.", "Vapour Pressure")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<VapourPressureQuantity> typedUnit)
            {
                // No duplicate check; a repeated unit shows up twice in both list properties.
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("VapourPressureQuantity units must be of type Unit<VapourPressureQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<VapourPressureQuantity> typedUnit)
            {
                // Later calls overwrite this, and the replaced default is not moved to the
                // alternatives.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("VapourPressureQuantity units must be of type Unit<VapourPressureQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<VapourPressureQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // A new list each call, alternatives in insertion order, then the default, which
                // is null if never set.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<VapourPressureQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
