/*
 * Keeps the units for the fire danger class quantity. It is the only quantity here whose
 * IsEnumeratedIntQualitativeQuantity returns true. Units enter only through AddAlternativeUnit and
 * SetDefaultUnit, and each rejects any object that is not a Unit<FireDangerClassQuantity>. The
 * public lists are rebuilt through ToIUnitConverter on every read. DefaultUnit and the last entry
 * of AvailableUnits are null until a default has been set.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireDangerClassQuantity : Quantity
    {
        internal List<Unit<FireDangerClassQuantity>> _alternativeUnits;

        internal Unit<FireDangerClassQuantity> _defaultUnit { get; set; }

        internal FireDangerClassQuantity() : base("FireDangerClass", "Quantity representing power incident on a surface.", "FireDangerClass")
        {

            _alternativeUnits = new List<Unit<FireDangerClassQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // Null also fails this type test, so it is rejected rather than stored.
            if (unit is Unit<FireDangerClassQuantity>)
            {
                // No duplicate check is made before adding.
                _alternativeUnits.Add((Unit<FireDangerClassQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireDangerClassQuantity units must be of type Unit<FireDangerClassQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireDangerClassQuantity>)
            {
                // Replaces any earlier default.
                _defaultUnit = (Unit<FireDangerClassQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireDangerClassQuantity units must be of type Unit<FireDangerClassQuantity>.");
            }
        }


        public override bool IsAccumulation => false;

        /// <summary>
        /// This flag is true here, while the other quantities in these files return false.
        /// </summary>
        public override bool IsEnumeratedIntQualitativeQuantity => true;


        public override IUnit DefaultUnit => _defaultUnit;


        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll(ToIUnitConverter);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // Appending the default after the converted alternatives puts it at the end; with
                // two alternatives, the result has three entries.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
