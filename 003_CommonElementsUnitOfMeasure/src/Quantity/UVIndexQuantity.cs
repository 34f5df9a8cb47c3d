/*
 * Keeps the units for the UV index quantity. Callers inside this assembly add alternative units
 * and set a default through the two internal setters, which reject anything but a
 * Unit<UVIndexQuantity> with an ArgumentException. The public properties then offer those units as
 * IUnit lists, with the default last in AvailableUnits.
 */
using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents the UV Index.
    /// </summary>
    public class UVIndexQuantity : Quantity
    {
        internal List<Unit<UVIndexQuantity>> _alternativeUnits = new List<Unit<UVIndexQuantity>>();

        internal Unit<UVIndexQuantity> _defaultUnit { get; set; }
      
        internal UVIndexQuantity() : base("UVIndex", "Quantity representing UV Index.", "UV Index")
        { 
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<UVIndexQuantity> typedUnit)
            {
                // Nothing stops the same unit being added twice, so it would then be listed twice.
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("UVIndexQuantity units must be of type Unit<UVIndexQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<UVIndexQuantity> typedUnit)
            {
                // Replaces any default set earlier; the old one drops out of AvailableUnits.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("UVIndexQuantity units must be of type Unit<UVIndexQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        /// <summary>
        /// ConvertAll returns a new list, so changes to the result do not reach _alternativeUnits.
        /// </summary>
        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<UVIndexQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // Example: alternatives P and Q with default D give [P, Q, D]; with no default
                // set, the list ends in null.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<UVIndexQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
