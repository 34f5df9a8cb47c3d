using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Quantity representing moisture content.
    /// </summary>
    public class MoistureContentQuantity : Quantity
    {
        internal List<Unit<MoistureContentQuantity>> _alternativeUnits;
        internal Unit<MoistureContentQuantity> _defaultUnit { get; set; }

        internal MoistureContentQuantity() : 
            base("MoistureContent", "Quantity representing Moisture content.", "Moisture Content")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<MoistureContentQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<MoistureContentQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(MoistureContentQuantity)} units must be of type Unit<{nameof(MoistureContentQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<MoistureContentQuantity>)
            {
                _defaultUnit = unit as Unit<MoistureContentQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(MoistureContentQuantity)} units must be of type Unit<{nameof(MoistureContentQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<MoistureContentQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<MoistureContentQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
