using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of hot work fire risk, typically used in assessing the risk of fire associated with hot work activities.
    /// </summary>
    public class HotWorkFireRiskQuantity : Quantity
    {
        internal List<Unit<HotWorkFireRiskQuantity>> _alternativeUnits;
        internal Unit<HotWorkFireRiskQuantity> _defaultUnit { get; set; }

        internal HotWorkFireRiskQuantity() : 
            base("HotWorkFireRisk", "Quantity representing Hot Work Fire Risk.", "Hot Work Fire Risk")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<HotWorkFireRiskQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<HotWorkFireRiskQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(HotWorkFireRiskQuantity)} units must be of type Unit<{nameof(HotWorkFireRiskQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<HotWorkFireRiskQuantity>)
            {
                _defaultUnit = unit as Unit<HotWorkFireRiskQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(HotWorkFireRiskQuantity)} units must be of type Unit<{nameof(HotWorkFireRiskQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<HotWorkFireRiskQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<HotWorkFireRiskQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
