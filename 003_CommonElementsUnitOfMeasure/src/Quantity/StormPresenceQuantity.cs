/*
 * Keeps the set of units for the storm presence quantity. Code in this assembly registers
 * alternative units and one default unit through the two setters, and the public properties then
 * expose them as IUnit lists. Each setter accepts only a Unit<StormPresenceQuantity> and throws
 * ArgumentException for anything else.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of storm presence.
    /// </summary>
    public class StormPresenceQuantity : Quantity
    {
        internal List<Unit<StormPresenceQuantity>> _alternativeUnits = new List<Unit<StormPresenceQuantity>>();

        internal Unit<StormPresenceQuantity> _defaultUnit { get; set; }

        internal StormPresenceQuantity() : base("StormPresence", "Quantity representing presence of a nearby storm (true or false).", "Storm Presence")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // A null argument also fails this type test, so it throws instead of adding null;
            // duplicates are not checked and get added again.
            if (unit is Unit<StormPresenceQuantity> typedUnit)
            {
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("StormPresenceQuantity units must be of type Unit<StormPresenceQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<StormPresenceQuantity> typedUnit)
            {
                // Replaces any earlier default, and the old default is not moved into the
                // alternatives.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("StormPresenceQuantity units must be of type Unit<StormPresenceQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<StormPresenceQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // ConvertAll builds a new list, so the append below never changes
                // _alternativeUnits; the default always lands last, and is null if SetDefaultUnit
                // has not run.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<StormPresenceQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
