using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Quantity representing the fire weather index.
    /// </summary>
    public class FireWeatherIndexQuantity : Quantity
    {
        internal List<Unit<FireWeatherIndexQuantity>> _alternativeUnits;
        internal Unit<FireWeatherIndexQuantity> _defaultUnit { get; set; }

        internal FireWeatherIndexQuantity() : 
            base("FireWeatherIndex", "Quantity representing power incident on a surface.", "Fire Weather Index")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<FireWeatherIndexQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<FireWeatherIndexQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(FireWeatherIndexQuantity)} units must be of type Unit<{nameof(FireWeatherIndexQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FireWeatherIndexQuantity>)
            {
                _defaultUnit = unit as Unit<FireWeatherIndexQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(FireWeatherIndexQuantity)} units must be of type Unit<{nameof(FireWeatherIndexQuantity)}>.");
        }

        /// <summary>
        /// Returns the Flag if the class is an accumulation of the linked unit of measure.
        /// </summary>
        public override bool IsAccumulation => false;

        /// <summary>
        /// Return the Flag if the class is a qualitative quantity.
        /// </summary>
        public override bool IsEnumeratedIntQualitativeQuantity => false;


        /// <summary>
        /// Returns the default unit for this quantity.
        /// </summary>
        public override IUnit DefaultUnit => _defaultUnit;

        /// <summary>
        /// Returns the list of alternative units for this quantity.
        /// </summary>
        public override IList<IUnit> AlternativeUnits =>
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<FireWeatherIndexQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<FireWeatherIndexQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
