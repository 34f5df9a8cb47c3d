/*
 * Stores the units of the drought code quantity. Internal setup code adds alternative units and
 * picks one default, and a type test on the object parameter keeps out units that belong to other
 * quantities. Public readers receive IUnit lists converted on demand, so every read yields a
 * separate list. If the default has not been set, DefaultUnit is null and AvailableUnits ends with
 * null.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireDroughtCodeQuantity : Quantity
    {
        internal List<Unit<FireDroughtCodeQuantity>> _alternativeUnits;

        internal Unit<FireDroughtCodeQuantity> _defaultUnit { get; set; }

        internal FireDroughtCodeQuantity() : base("FireDroughtCode", "Quantity representing Drought code.", "Drought Code")
        {

            _alternativeUnits = new List<Unit<FireDroughtCodeQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // Because null fails this test, passing null raises ArgumentException instead of
            // adding a null entry.
            if (unit is Unit<FireDroughtCodeQuantity>)
            {
                // The same unit can be added more than once.
                _alternativeUnits.Add((Unit<FireDroughtCodeQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireDroughtCodeQuantity units must be of type Unit<FireDroughtCodeQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireDroughtCodeQuantity>)
            {
                // A second call silently replaces the first default.
                _defaultUnit = (Unit<FireDroughtCodeQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireDroughtCodeQuantity units must be of type Unit<FireDroughtCodeQuantity>.");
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
                // ConvertAll gives a fresh copy, so the Add on the next line leaves
                // _alternativeUnits unchanged.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // The default is placed last; a unit that is both default and alternative is
                // listed twice.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
