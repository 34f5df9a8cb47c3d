using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Quantity representing a grass curing value.
    /// </summary>
    public class GrassCuringQuantity : Quantity
    {
        internal List<Unit<GrassCuringQuantity>> _alternativeUnits;
        internal Unit<GrassCuringQuantity> _defaultUnit { get; set; }

        internal GrassCuringQuantity() : 
            base("GrassCuring", "Quantity representing grass curing value.", "Grass Curing")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<GrassCuringQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<GrassCuringQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(GrassCuringQuantity)} units must be of type Unit<{nameof(GrassCuringQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<GrassCuringQuantity>)
            {
                _defaultUnit = unit as Unit<GrassCuringQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(GrassCuringQuantity)} units must be of type Unit<{nameof(GrassCuringQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<GrassCuringQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<GrassCuringQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
