using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Quantity representing humidity.
    /// </summary>
    public class HumidityQuantity : Quantity
    {
        internal List<Unit<HumidityQuantity>> _alternativeUnits;
        internal Unit<HumidityQuantity> _defaultUnit { get; set; }

        internal HumidityQuantity() : 
            base("Humidity", "Quantity representing power incident on a surface.", "Humidity")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<HumidityQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<HumidityQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(HumidityQuantity)} units must be of type Unit<{nameof(HumidityQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<HumidityQuantity>)
            {
                _defaultUnit = unit as Unit<HumidityQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(HumidityQuantity)} units must be of type Unit<{nameof(HumidityQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<HumidityQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<HumidityQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
