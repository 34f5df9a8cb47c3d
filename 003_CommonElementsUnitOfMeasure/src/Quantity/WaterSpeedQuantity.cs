/*
 * Manages the units for the water speed quantity. Code in this assembly adds alternative units and
 * sets a default through the two internal setters. Both throw ArgumentException unless the
 * argument is a Unit<WaterSpeedQuantity>. The public properties turn these fields into IUnit
 * lists, and AvailableUnits adds the default after the alternatives.
 */
using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of water speed (E.g. kilometers per hour).
    /// </summary>
    public class WaterSpeedQuantity : Quantity
    {
        internal List<Unit<WaterSpeedQuantity>> _alternativeUnits = new List<Unit<WaterSpeedQuantity>>();

        internal Unit<WaterSpeedQuantity> _defaultUnit { get; set; }

        internal WaterSpeedQuantity() : base("WaterSpeed", "Quantity representing water speed.", "Water Speed")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<WaterSpeedQuantity> typedUnit)
            {
                // The is-pattern fails for null, so null never enters the list; repeated units are
                // added again, though.
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("WaterSpeedQuantity units must be of type Unit<WaterSpeedQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<WaterSpeedQuantity> typedUnit)
            {
                // Replaces the previous default, which then no longer appears in AvailableUnits.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("WaterSpeedQuantity units must be of type Unit<WaterSpeedQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<WaterSpeedQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // Built fresh on each read; if SetDefaultUnit has not run, the appended default is
                // null.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<WaterSpeedQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
