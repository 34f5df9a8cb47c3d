using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of length.
    /// </summary>
    public class LengthQuantity : Quantity
    {
        internal List<Unit<LengthQuantity>> _alternativeUnits;
        internal Unit<LengthQuantity> _defaultUnit { get; set; }

        internal LengthQuantity() :
            base("Length", "Quantity representing a distance between two points.", "Length")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<LengthQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<LengthQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(LengthQuantity)} units must be of type Unit<{nameof(LengthQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<LengthQuantity>)
            {
                _defaultUnit = unit as Unit<LengthQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(LengthQuantity)} units must be of type Unit<{nameof(LengthQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<LengthQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<LengthQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
