/*
 * Keeps the units that belong to the duration quantity. Code inside the assembly registers
 * alternative units with AddAlternativeUnit and a single default with SetDefaultUnit, and both
 * reject anything that is not a Unit<DurationQuantity>. The public getters expose these units as
 * IUnit lists that are built anew on each read. Until SetDefaultUnit has run, DefaultUnit is null,
 * and AvailableUnits then ends with a null entry.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class DurationQuantity : Quantity
    {
        internal List<Unit<DurationQuantity>> _alternativeUnits;
        
        internal Unit<DurationQuantity> _defaultUnit { get; set; }

        internal DurationQuantity() : base("Duration", "Quantity representing a measure of time elapsed from some reference point.", "Duration")
        {

            _alternativeUnits = new List<Unit<DurationQuantity>>();
        }
        
        internal override void AddAlternativeUnit(object unit)
        {
            // A null argument fails this type test too, so null gets the same ArgumentException as
            // a unit of another quantity.
            if (unit is Unit<DurationQuantity>)
            {
                // Duplicates are not checked, so registering the same unit twice lists it twice.
                _alternativeUnits.Add((Unit<DurationQuantity>)unit);
            }
            else
            {
                throw new ArgumentException("DurationQuantity units must be of type Unit<DurationQuantity>.");
            }
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<DurationQuantity>)
            {
                // Each call replaces the previous default rather than adding to a list.
                _defaultUnit = (Unit<DurationQuantity>)unit;
            }
            else
            { 
                throw new ArgumentException("DurationQuantity units must be of type Unit<DurationQuantity>.");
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
                // ConvertAll returns a new list, so appending the default below never changes
                // _alternativeUnits.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                // The default comes after the alternatives, so it is last; a unit registered both
                // ways appears twice.
                availableUnits.Add(DefaultUnit);
                return availableUnits;
            }
        }
    }
}
