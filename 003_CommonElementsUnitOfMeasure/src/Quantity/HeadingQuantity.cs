using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of heading, typically used in navigation and fire behaviour calculations.
    /// </summary>
    /// <remarks>This is a direction given with reference to a meridian of longitude that converges on the North Pole.</remarks>
    public class HeadingQuantity : Quantity
    {
        internal List<Unit<HeadingQuantity>> _alternativeUnits;
        internal Unit<HeadingQuantity> _defaultUnit { get; set; }

        internal HeadingQuantity() :
            base("Heading", 
                "Quantity representing a direction given with reference to a meridian of longitude that converges on the North Pole.", 
                "Direction or heading")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<HeadingQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<HeadingQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(HeadingQuantity)} units must be of type Unit<{nameof(HeadingQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<HeadingQuantity>)
            {
                _defaultUnit = unit as Unit<HeadingQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(HeadingQuantity)} units must be of type Unit<{nameof(HeadingQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<HeadingQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<HeadingQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
