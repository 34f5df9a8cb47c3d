/*
 * Holds the units of the head fire intensity quantity. AddAlternativeUnit and SetDefaultUnit are
 * the only ways to store units, and both throw ArgumentException for anything that is not a
 * Unit<FireIntensityQuantity>. The public getters hand out IUnit lists, built fresh from the
 * internal list on each read. Until a default has been set, DefaultUnit returns null.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireIntensityQuantity : Quantity
    {
        internal List<Unit<FireIntensityQuantity>> _alternativeUnits;

        internal Unit<FireIntensityQuantity> _defaultUnit { get; set; }

        internal FireIntensityQuantity() : base("FireIntensity", "Quantity representing head fire intensity.", "Head Fire intensity")
        {

            _alternativeUnits = new List<Unit<FireIntensityQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // Null also fails this type test and is rejected.
            if (unit is Unit<FireIntensityQuantity>)
            {
                // Duplicates pass through, and every added unit is kept in order.
                _alternativeUnits.Add((Unit<FireIntensityQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireIntensityQuantity units must be of type Unit<FireIntensityQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireIntensityQuantity>)
            {
                // Replaces any earlier default, so only the last call counts.
                _defaultUnit = (Unit<FireIntensityQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireIntensityQuantity units must be of type Unit<FireIntensityQuantity>.");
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
                // ConvertAll creates a separate list, so the Add that follows does not touch
                // _alternativeUnits.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // The default is placed last; with no default set, null is placed there instead.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
