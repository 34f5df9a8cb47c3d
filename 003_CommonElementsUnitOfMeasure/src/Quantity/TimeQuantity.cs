/*
 * Holds the units of the time quantity. Alternative units are appended and a default is set
 * through two internal setters. Each setter checks the argument is a Unit<TimeQuantity> and
 * otherwise throws ArgumentException. DefaultUnit, AlternativeUnits and AvailableUnits read these
 * fields, with the last two building new IUnit lists each time.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;
namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of time (E.g. seconds).
    /// </summary>
    public class TimeQuantity : Quantity
    {
        internal List<Unit<TimeQuantity>> _alternativeUnits = new List<Unit<TimeQuantity>>();

        internal Unit<TimeQuantity> _defaultUnit { get; set; }

        internal TimeQuantity() : base("Time", "Quantity representing time.", "Time")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<TimeQuantity> typedUnit)
            {
                // Units keep their insertion order, which is the order AlternativeUnits and
                // AvailableUnits report them in.
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("TimeQuantity units must be of type Unit<TimeQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<TimeQuantity> typedUnit)
            {
                // Last call wins; there is no check that a default was set before the properties
                // are read.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("TimeQuantity units must be of type Unit<TimeQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<TimeQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // The default is appended after the alternatives, so it is always the final
                // element and is null when unset.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<TimeQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
