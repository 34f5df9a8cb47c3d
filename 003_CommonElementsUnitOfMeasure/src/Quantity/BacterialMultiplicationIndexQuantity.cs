using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of bacterial multiplication index.
    /// </summary>
    public class BacterialMultiplicationIndexQuantity : Quantity
    {
        internal List<Unit<BacterialMultiplicationIndexQuantity>> _alternativeUnits;
        internal Unit<BacterialMultiplicationIndexQuantity> _defaultUnit { get; set; }

        internal BacterialMultiplicationIndexQuantity() :
            base("BacterialMultiplicationIndex", "Quantity representing a bacterial multiplication index.", "Bacterial Multiplication Index")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<BacterialMultiplicationIndexQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<BacterialMultiplicationIndexQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(BacterialMultiplicationIndexQuantity)} units must be of type Unit<{nameof(BacterialMultiplicationIndexQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<BacterialMultiplicationIndexQuantity>)
            {
                _defaultUnit = unit as Unit<BacterialMultiplicationIndexQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(BacterialMultiplicationIndexQuantity)} units must be of type Unit<{nameof(BacterialMultiplicationIndexQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<BacterialMultiplicationIndexQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<BacterialMultiplicationIndexQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
