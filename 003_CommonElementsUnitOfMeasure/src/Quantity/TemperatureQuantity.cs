/*
 * Stores the alternative units and the default unit of the temperature quantity and exposes them
 * as IUnit lists. The internal setters guard both fields with a type test, so only
 * Unit<TemperatureQuantity> values get in and every other argument, null included, raises
 * ArgumentException. Read the default before relying on AvailableUnits, since an unset default
 * appears there as null.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of temperature (E.g. degrees Celsius).
    /// </summary>
    public class TemperatureQuantity : Quantity
    {
        /// <summary>
        /// Internal, so besides AddAlternativeUnit any code in this assembly can change it
        /// directly; the public properties only return converted copies.
        /// </summary>
        internal List<Unit<TemperatureQuantity>> _alternativeUnits = new List<Unit<TemperatureQuantity>>();

        internal Unit<TemperatureQuantity> _defaultUnit { get; set; }

        internal TemperatureQuantity() : base("Temperature", "Quantity representing the degree of hotness or coldness of a body or an environment.", "Temperature")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<TemperatureQuantity> typedUnit)
            {
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("TemperatureQuantity units must be of type Unit<TemperatureQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<TemperatureQuantity> typedUnit)
            {
                // Overwrites the previous default, which is then no longer listed anywhere.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("TemperatureQuantity units must be of type Unit<TemperatureQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<TemperatureQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // The list is built fresh on each call, alternatives first in insertion order and
                // the default appended last.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<TemperatureQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
