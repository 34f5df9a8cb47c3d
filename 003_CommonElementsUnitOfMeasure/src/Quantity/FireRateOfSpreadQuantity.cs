/*
 * Keeps the units for the fire rate of spread quantity. Assembly-internal code registers
 * alternative units and one default, and a type test rejects units that belong to other
 * quantities. Readers get the units as IUnit through ToIUnitConverter, in a newly built list on
 * every read. The default should be set before reading, since DefaultUnit and the last entry of
 * AvailableUnits are null until then.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireRateOfSpreadQuantity : Quantity
    {
        internal List<Unit<FireRateOfSpreadQuantity>> _alternativeUnits;

        internal Unit<FireRateOfSpreadQuantity> _defaultUnit { get; set; }

        internal FireRateOfSpreadQuantity() : base("FireRateOfSpread", "Quantity representingfire rate of spread.", "Fire Rate Of Spread")
        {

            _alternativeUnits = new List<Unit<FireRateOfSpreadQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // A null argument fails this test, so null is never added.
            if (unit is Unit<FireRateOfSpreadQuantity>)
            {
                // The list accepts the same unit repeatedly, with no duplicate check.
                _alternativeUnits.Add((Unit<FireRateOfSpreadQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireRateOfSpreadQuantity units must be of type Unit<FireRateOfSpreadQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireRateOfSpreadQuantity>)
            {
                // Overwrites the previous default, if any was set.
                _defaultUnit = (Unit<FireRateOfSpreadQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireRateOfSpreadQuantity units must be of type Unit<FireRateOfSpreadQuantity>.");
            }
        }


        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;


        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll(ToIUnitConverter);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // A new list on each read, so callers can change it freely without altering the
                // stored alternatives.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // Adding the default after the alternatives keeps it last; a unit that is both
                // default and alternative is listed twice.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
