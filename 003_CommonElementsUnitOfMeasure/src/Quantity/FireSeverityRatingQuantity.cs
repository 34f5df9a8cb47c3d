/*
 * Stores the units of the fire severity rating quantity. Internal setup code calls
 * AddAlternativeUnit for each alternative and SetDefaultUnit once for the default, and both reject
 * any object that is not a Unit<FireSeverityRatingQuantity>. The public getters convert the stored
 * units to IUnit and return a separate list on each call. Reading before a default is set gives
 * null for DefaultUnit and a trailing null in AvailableUnits.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class FireSeverityRatingQuantity : Quantity
    {
        internal List<Unit<FireSeverityRatingQuantity>> _alternativeUnits;

        internal Unit<FireSeverityRatingQuantity> _defaultUnit { get; set; }

        internal FireSeverityRatingQuantity() : base("FireSeverityRating", "Quantity representing power incident on a surface.", "Fire Severity Rating")
        {

            _alternativeUnits = new List<Unit<FireSeverityRatingQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // The type test is false for null, so null throws the same ArgumentException as a unit
            // of the wrong type.
            if (unit is Unit<FireSeverityRatingQuantity>)
            {
                // Insertion order is preserved, and duplicates are not filtered out.
                _alternativeUnits.Add((Unit<FireSeverityRatingQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("FireSeverityRatingQuantity units must be of type Unit<FireSeverityRatingQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireSeverityRatingQuantity>)
            {
                // A later call replaces the earlier default; only one is held.
                _defaultUnit = (Unit<FireSeverityRatingQuantity>)unit;
            }
            else
            {
                throw new ArgumentException("FireSeverityRatingQuantity units must be of type Unit<FireSeverityRatingQuantity>.");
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
                // ConvertAll returns a new list, so the default added next is not stored among the
                // alternatives.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // The default is always the final entry: three alternatives give four units in
                // total.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
