/*
 * Holds the units for the wind speed quantity. It has the same shape as WaterSpeedQuantity: two
 * internal setters accept only a Unit<WindSpeedQuantity> and throw ArgumentException for any other
 * argument, and the public properties return new IUnit lists built from the stored alternatives
 * and default.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of wind speed (E.g. kilometers per hour).
    /// </summary>
    public class WindSpeedQuantity : Quantity
    {
        internal List<Unit<WindSpeedQuantity>> _alternativeUnits = new List<Unit<WindSpeedQuantity>>();

        internal Unit<WindSpeedQuantity> _defaultUnit { get; set; }

        internal WindSpeedQuantity() : base("WindSpeed", "Quantity representing wind speed.", "Wind Speed")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<WindSpeedQuantity> typedUnit)
            {
                // Units are kept in call order, and that order carries into both list properties;
                // duplicates are not filtered.
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("WindSpeedQuantity units must be of type Unit<WindSpeedQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<WindSpeedQuantity> typedUnit)
            {
                // Last call wins; the replaced default is not kept among the alternatives.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("WindSpeedQuantity units must be of type Unit<WindSpeedQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<WindSpeedQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // Example: one alternative K and default D give [K, D]; if D was also added as an
                // alternative, it appears twice.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<WindSpeedQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
