/*
 * Holds the units of the duff moisture code quantity. AddAlternativeUnit appends to an internal
 * list and SetDefaultUnit stores one default, and both accept only
 * Unit<FireDuffMoistureCodeQuantity>, throwing ArgumentException otherwise. The overridden getters
 * convert each stored unit to IUnit through ToIUnitConverter and build a new list each time.
 * Callers should set the default first, since DefaultUnit is null until then.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireDuffMoistureCodeQuantity : Quantity
    {
        internal List<Unit<FireDuffMoistureCodeQuantity>> _alternativeUnits;

        internal Unit<FireDuffMoistureCodeQuantity> _defaultUnit { get; set; }

        internal FireDuffMoistureCodeQuantity() : base("FireDuffMoistureCode", "Quantity representing Duff Moisture Code.", "Duff Moisture Code")
        {

            _alternativeUnits = new List<Unit<FireDuffMoistureCodeQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // A null argument does not pass this test, so it throws like a unit of the wrong
            // quantity.
            if (unit is Unit<FireDuffMoistureCodeQuantity>)
            {
                // Order of insertion is kept, and duplicates are accepted.
                _alternativeUnits.Add((Unit<FireDuffMoistureCodeQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireDuffMoistureCodeQuantity units must be of type Unit<FireDuffMoistureCodeQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireDuffMoistureCodeQuantity>)
            {
                // Only one default is held, and each call overwrites it.
                _defaultUnit = (Unit<FireDuffMoistureCodeQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireDuffMoistureCodeQuantity units must be of type Unit<FireDuffMoistureCodeQuantity>.");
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
                // The list is rebuilt on every get, so edits by a caller do not persist.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // The default goes last; with no alternatives, the result holds just the default,
                // or null if none was set.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
