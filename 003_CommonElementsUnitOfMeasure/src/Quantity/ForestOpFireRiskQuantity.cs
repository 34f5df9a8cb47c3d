using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Quantity representing forest operation fire risk.
    /// </summary>
    public class ForestOpFireRiskQuantity : Quantity
    {
        internal List<Unit<ForestOpFireRiskQuantity>> _alternativeUnits;
        internal Unit<ForestOpFireRiskQuantity> _defaultUnit { get; set; }

        internal ForestOpFireRiskQuantity() : 
            base("ForestOpFireRisk", "Quantity representing Forest Operation Fire Risk.", "Forest Operation Fire Risk")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<ForestOpFireRiskQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<ForestOpFireRiskQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(ForestOpFireRiskQuantity)} units must be of type Unit<{nameof(ForestOpFireRiskQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<ForestOpFireRiskQuantity>)
            {
                _defaultUnit = unit as Unit<ForestOpFireRiskQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(ForestOpFireRiskQuantity)} units must be of type Unit<{nameof(ForestOpFireRiskQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<ForestOpFireRiskQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<ForestOpFireRiskQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
