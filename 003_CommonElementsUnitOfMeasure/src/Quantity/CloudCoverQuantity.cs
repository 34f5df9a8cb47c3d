using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of cloud cover.
    /// </summary>
    public class CloudCoverQuantity : Quantity
    {
        internal List<Unit<CloudCoverQuantity>> _alternativeUnits;
        internal Unit<CloudCoverQuantity> _defaultUnit { get; set; }

        internal CloudCoverQuantity() :
            base("CloudCover", "Quantity representing the fraction of the sky covered by cloud.", "Cloud Cover")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<CloudCoverQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<CloudCoverQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(CloudCoverQuantity)} units must be of type Unit<{nameof(CloudCoverQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<CloudCoverQuantity>)
            {
                _defaultUnit = unit as Unit<CloudCoverQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(CloudCoverQuantity)} units must be of type Unit<{nameof(CloudCoverQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<CloudCoverQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<CloudCoverQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
