/*
 * Defines the rainfall quantity as a container for a default unit and a list of alternative units,
 * each checked to be a Unit<RainfallQuantity> when it is registered. The internal setters validate
 * and store the units. The overridden properties expose them as IUnit, either separately or
 * combined in AvailableUnits. Rainfall is flagged as an accumulation, unlike the rate and
 * instantaneous quantities.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using System;
    using System.Collections.Generic;
    using CommonElements.UnitOfMeasure.Unit;


  

    /// <summary>
    /// Quantity that measures an amount of rainfall.
    /// </summary>
    public class RainfallQuantity : Quantity
    {
        /// <summary>
        /// Order of addition is preserved, and the same unit may appear more than once.
        /// </summary>
        internal List<Unit<RainfallQuantity>> _alternativeUnits;
        internal Unit<RainfallQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Quantity representing an amount of rainfall in a stated time.
        /// </summary>
        internal RainfallQuantity() : base("Rainfall", "Quantity representing an amount of rainfall in a stated time.", "Rainfall amount")
        {
            // Created up front so that every property getter can call ConvertAll without a null
            // check.
            this._alternativeUnits = new List<Unit<RainfallQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // Null and units bound to other quantities both fail the is test and raise
            // ArgumentException.
            if (unit is Unit<RainfallQuantity>) { this._alternativeUnits.Add(unit as Unit<RainfallQuantity>); }
            else { throw new ArgumentException("RainfallQuantity units must be of type Unit<RainfallQuantity>."); }
        }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // Replaces any earlier default; the alternatives are not affected.
            if (unit is Unit<RainfallQuantity>) { this._defaultUnit = unit as Unit<RainfallQuantity>; }
            else { throw new ArgumentException("RainfallQuantity units must be of type Unit<RainfallQuantity>."); }
        }

        /// <inheritdoc/>
        public override bool IsAccumulation { get { return true; } }

        /// <inheritdoc/>
        public override bool IsEnumeratedIntQualitativeQuantity { get { return false; } }

        /// <inheritdoc/>
        public override IUnit DefaultUnit { get { return this._defaultUnit; } }

        /// <inheritdoc/>
        public override IList<IUnit> AlternativeUnits { get { return this._alternativeUnits.ConvertAll(ToIUnitConverter); } }

        /// <inheritdoc/>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // ConvertAll returns a new list, so adding the default changes only the copy.
                // Alternatives [A] give [A, default].
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
