using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// A quantity that encompasses any opaque spatial information.
    /// </summary>
    public class OpaqueSpatialQuantity : Quantity
    {
        internal List<Unit<OpaqueSpatialQuantity>> _alternativeUnits;
        internal Unit<OpaqueSpatialQuantity> _defaultUnit { get; set; }

        internal OpaqueSpatialQuantity() : 
            base("OpaqueSpatialPhysicalProperty", "Quantity representing power incident on a surface.", "Spatial property")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<OpaqueSpatialQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<OpaqueSpatialQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(OpaqueSpatialQuantity)} units must be of type Unit<{nameof(OpaqueSpatialQuantity)}>.");
        }
        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<OpaqueSpatialQuantity>)
            {
                _defaultUnit = unit as Unit<OpaqueSpatialQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(OpaqueSpatialQuantity)} units must be of type Unit<{nameof(OpaqueSpatialQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<OpaqueSpatialQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<OpaqueSpatialQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
