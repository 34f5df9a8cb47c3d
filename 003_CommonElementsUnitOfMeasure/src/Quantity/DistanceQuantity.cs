using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of distance.
    /// </summary>
    public class DistanceQuantity : Quantity
    {
        internal List<Unit<DistanceQuantity>> _alternativeUnits;
        internal Unit<DistanceQuantity> _defaultUnit { get; set; }

        internal DistanceQuantity() :
            base("Distance", "Quantity representing a distance between two points.", "Distance")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<DistanceQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<DistanceQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(DistanceQuantity)} units must be of type Unit<{nameof(DistanceQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<DistanceQuantity>)
            {
                _defaultUnit = unit as Unit<DistanceQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(DistanceQuantity)} units must be of type Unit<{nameof(DistanceQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<DistanceQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<DistanceQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
