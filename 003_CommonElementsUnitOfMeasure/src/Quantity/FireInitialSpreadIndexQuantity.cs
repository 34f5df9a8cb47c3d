/*
 * Stores the units of the initial spread index quantity. Internal callers add alternative units
 * and set a default, and each method checks the runtime type before casting, so only
 * Unit<FireInitialSpreadIndexQuantity> gets in. The public properties return new IUnit lists,
 * converted through the base class's ToIUnitConverter on every access. DefaultUnit stays null
 * until SetDefaultUnit has been called, and that null would also end AvailableUnits.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireInitialSpreadIndexQuantity : Quantity
    {
        internal List<Unit<FireInitialSpreadIndexQuantity>> _alternativeUnits;

        internal Unit<FireInitialSpreadIndexQuantity> _defaultUnit { get; set; }

        internal FireInitialSpreadIndexQuantity() : base("FireInitialSpreadIndex", "Quantity representing Initial Spread Index.", "Initial Spread Index")
        {

            _alternativeUnits = new List<Unit<FireInitialSpreadIndexQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // Null fails this check, so it raises the same ArgumentException as a mismatched unit.
            if (unit is Unit<FireInitialSpreadIndexQuantity>)
            {
                // Units are appended in call order, and the same unit is accepted more than once.
                _alternativeUnits.Add((Unit<FireInitialSpreadIndexQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireInitialSpreadIndexQuantity units must be of type Unit<FireInitialSpreadIndexQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireInitialSpreadIndexQuantity>)
            {
                // Each call replaces whatever default was held before.
                _defaultUnit = (Unit<FireInitialSpreadIndexQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireInitialSpreadIndexQuantity units must be of type Unit<FireInitialSpreadIndexQuantity>.");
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
                // Because a new list comes back, a caller who modifies it does not affect the
                // stored units.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // The default is appended at the end; if it was also added as an alternative, it
                // occurs twice.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
