using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Quantity representing power incident on a surface.
    /// </summary>
    public class IrradianceQuantity : Quantity
    {
        internal List<Unit<IrradianceQuantity>> _alternativeUnits;
        internal Unit<IrradianceQuantity> _defaultUnit { get; set; }

        internal IrradianceQuantity() : 
            base("Irradiance", "Quantity representing power incident on a surface.", "Irradiance")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<IrradianceQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<IrradianceQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(IrradianceQuantity)} units must be of type Unit<{nameof(IrradianceQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<IrradianceQuantity>)
            {
                _defaultUnit = unit as Unit<IrradianceQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(IrradianceQuantity)} units must be of type Unit<{nameof(IrradianceQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<IrradianceQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<IrradianceQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
