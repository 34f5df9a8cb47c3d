/*
 * Manages the units for the temperature range quantity, the difference between two temperatures.
 * Assembly code registers alternative units with AddAlternativeUnit and a single default with
 * SetDefaultUnit. Both throw ArgumentException unless given a Unit<TemperatureRangeQuantity>. The
 * three public unit properties read these fields and return IUnit views.
 */
using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a temperature range quantity (E.g. the difference between the maximum and minimum temperatures a feels-like temperature ranges between).
    /// </summary>
    public class TemperatureRangeQuantity : Quantity
    {
        internal List<Unit<TemperatureRangeQuantity>> _alternativeUnits = new List<Unit<TemperatureRangeQuantity>>();

        internal Unit<TemperatureRangeQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Internal, so only code in this assembly can create the quantity; the three strings go to
        /// the base constructor unchanged.
        /// </summary>
        internal TemperatureRangeQuantity() : base("TemperatureRange", "Quantity representing a difference in temperatures.", "Temperature Range")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // The pattern test is false for null, so a null unit ends in the exception below
            // rather than a null list entry.
            if (unit is Unit<TemperatureRangeQuantity> typedUnit)
            {
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("TemperatureRangeQuantity units must be of type Unit<TemperatureRangeQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<TemperatureRangeQuantity> typedUnit)
            {
                // A later call replaces this default; the replaced unit is not added to the
                // alternatives.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("TemperatureRangeQuantity units must be of type Unit<TemperatureRangeQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<TemperatureRangeQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // Example: one alternative U and default D give [U, D]; if D was also added as an
                // alternative, it appears twice.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<TemperatureRangeQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
