using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of total ozone.
    /// </summary>
    public class DobsonUnitQuantity : Quantity
    {
        internal List<Unit<DobsonUnitQuantity>> _alternativeUnits;
        internal Unit<DobsonUnitQuantity> _defaultUnit { get; set; }

        internal DobsonUnitQuantity() :
            base("DobsonUnit", "Quantity representing the total amount of ozone above a point.", "Dobson Unit")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<DobsonUnitQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<DobsonUnitQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(DobsonUnitQuantity)} units must be of type Unit<{nameof(DobsonUnitQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<DobsonUnitQuantity>)
            {
                _defaultUnit = unit as Unit<DobsonUnitQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(DobsonUnitQuantity)} units must be of type Unit<{nameof(DobsonUnitQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<DobsonUnitQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<DobsonUnitQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
