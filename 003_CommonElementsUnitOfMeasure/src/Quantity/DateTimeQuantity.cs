using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of date and time.
    /// </summary>
    public class DateTimeQuantity : Quantity
    {
        internal List<Unit<DateTimeQuantity>> _alternativeUnits;
        internal Unit<DateTimeQuantity> _defaultUnit { get; set; }

        internal DateTimeQuantity() :
            base("DateTime", "Quantity representing a date and time.", "Date/Time")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<DateTimeQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<DateTimeQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(DateTimeQuantity)} units must be of type Unit<{nameof(DateTimeQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<DateTimeQuantity>)
            {
                _defaultUnit = unit as Unit<DateTimeQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(DateTimeQuantity)} units must be of type Unit<{nameof(DateTimeQuantity)}>.");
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
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<DateTimeQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<DateTimeQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
