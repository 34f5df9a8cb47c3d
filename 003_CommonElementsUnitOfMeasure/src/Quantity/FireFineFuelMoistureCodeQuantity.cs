/*
 * Keeps the units for the fine fuel moisture code quantity. Units are registered only through the
 * internal AddAlternativeUnit and SetDefaultUnit, which cast the object argument after checking
 * that it is a Unit<FireFineFuelMoistureCodeQuantity>. Reading AlternativeUnits or AvailableUnits
 * converts the stored units to IUnit into a new list. The default must be set before reading, or
 * DefaultUnit yields null and AvailableUnits carries a trailing null.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireFineFuelMoistureCodeQuantity : Quantity
    {
        internal List<Unit<FireFineFuelMoistureCodeQuantity>> _alternativeUnits;

        internal Unit<FireFineFuelMoistureCodeQuantity> _defaultUnit { get; set; }

        internal FireFineFuelMoistureCodeQuantity() : base("FireFineFuelMoistureCode", "Quantity representing power incident on a surface.", "Fine Fuel Moisture Code")
        {

            _alternativeUnits = new List<Unit<FireFineFuelMoistureCodeQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // The type test is false for null, so null is refused with ArgumentException.
            if (unit is Unit<FireFineFuelMoistureCodeQuantity>)
            {
                // No duplicate check: the same unit added twice appears twice in every list read
                // later.
                _alternativeUnits.Add((Unit<FireFineFuelMoistureCodeQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireFineFuelMoistureCodeQuantity units must be of type Unit<FireFineFuelMoistureCodeQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireFineFuelMoistureCodeQuantity>)
            {
                // Overwrites the earlier default; the old one is not moved into the alternatives.
                _defaultUnit = (Unit<FireFineFuelMoistureCodeQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireFineFuelMoistureCodeQuantity units must be of type Unit<FireFineFuelMoistureCodeQuantity>.");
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
                // ConvertAll makes a new list here, so the stored alternatives stay unchanged by
                // the Add below.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // The default comes last: two alternatives plus the default give a list of three.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
