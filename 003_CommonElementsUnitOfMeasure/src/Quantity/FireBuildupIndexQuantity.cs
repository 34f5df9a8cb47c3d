/*
 * Stores the units of the fire build-up index quantity. Alternative units collect in an internal
 * list, and the default sits in its own property; both are set only through the type-checked
 * AddAlternativeUnit and SetDefaultUnit. The public getters convert these units to IUnit through
 * the base class's ToIUnitConverter and return a fresh list on each read. The default unit should
 * be set before the quantity is read, or DefaultUnit returns null.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireBuildupIndexQuantity : Quantity
    {
        internal List<Unit<FireBuildupIndexQuantity>> _alternativeUnits;

        internal Unit<FireBuildupIndexQuantity> _defaultUnit { get; set; }

        internal FireBuildupIndexQuantity() : base("FireBuildUpIndex", "Quantity representing Fire Build Up Index.", "Fire Build Up Index")
        {

            _alternativeUnits = new List<Unit<FireBuildupIndexQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // The test is false for null, so a null unit throws here as well.
            if (unit is Unit<FireBuildupIndexQuantity>)
            {
                // Units keep the order in which they were added, with no check for duplicates.
                _alternativeUnits.Add((Unit<FireBuildupIndexQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireBuildupIndexQuantity units must be of type Unit<FireBuildupIndexQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            // A later call overwrites the default that was set before.
            if (unit is Unit<FireBuildupIndexQuantity>)
            {
                _defaultUnit = (Unit<FireBuildupIndexQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireBuildupIndexQuantity units must be of type Unit<FireBuildupIndexQuantity>.");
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
                // Because this is a new list, the caller can change it without touching the stored
                // alternatives.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // The default is added last; if it was also registered as an alternative, it shows
                // up twice.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
