using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of flashes, typically used in lightning detection and monitoring.
    /// </summary>
    public class FlashCountQuantity : Quantity
    {
        internal List<Unit<FlashCountQuantity>> _alternativeUnits;
        internal Unit<FlashCountQuantity> _defaultUnit { get; set; }

        internal FlashCountQuantity() : 
            base("FlashCount", "Quantity representing Number of Flashes.", "Number of flashes")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<FlashCountQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<FlashCountQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(FlashCountQuantity)} units must be of type Unit<{nameof(FlashCountQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<FlashCountQuantity>)
            {
                _defaultUnit = unit as Unit<FlashCountQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(FlashCountQuantity)} units must be of type Unit<{nameof(FlashCountQuantity)}>.");
        }

        /// <summary>
        /// Returns the Flag if the class is an accumulation of the linked unit of measure.
        /// </summary>
        public override bool IsAccumulation => true;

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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<FlashCountQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<FlashCountQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
