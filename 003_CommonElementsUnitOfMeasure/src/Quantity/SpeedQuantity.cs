/*
 * Defines the speed quantity, storing a default unit and alternative units that must be
 * Unit<SpeedQuantity>. The internal setters validate each unit's type before storing it. The
 * public properties return the units as IUnit, and AvailableUnits combines both sets. The
 * constructor is public, unlike most of the quantities here, and the quantity is not an
 * accumulation.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using CommonElements.UnitOfMeasure.Unit;
    using System;
    using System.Collections.Generic;
   


    /// <summary>
    /// Quantity that measures distance per time
    /// </summary>
    public class SpeedQuantity : Quantity
    {
        /// <summary>
        /// Insertion order is kept, and adding a unit twice stores it twice.
        /// </summary>
        internal List<Unit<SpeedQuantity>> _alternativeUnits;
        internal Unit<SpeedQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Quantity representing a speed.
        /// </summary>
        public SpeedQuantity() : base("Speed", "Quantity representing a speed.", "Speed")
        {
            // Created at construction so the unit getters can call ConvertAll before any
            // alternative has been registered.
            this._alternativeUnits = new List<Unit<SpeedQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // Both null and units of other quantities fail the is test and throw
            // ArgumentException.
            if (unit is Unit<SpeedQuantity>) { this._alternativeUnits.Add(unit as Unit<SpeedQuantity>); }
            else { throw new ArgumentException("SpeedQuantity units must be of type Unit<SpeedQuantity>."); }
        }

        /// <inheritdoc/>
        public override bool IsAccumulation { get { return false; } }

        /// <inheritdoc/>
        public override bool IsEnumeratedIntQualitativeQuantity { get { return false; } }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // Overwrites any earlier default; the default never enters _alternativeUnits.
            if (unit is Unit<SpeedQuantity>) { this._defaultUnit = unit as Unit<SpeedQuantity>; }
            else { throw new ArgumentException("SpeedQuantity units must be of type Unit<SpeedQuantity>."); }
        }

        /// <inheritdoc/>
        public override IUnit DefaultUnit { get { return this._defaultUnit; } }

        /// <inheritdoc/>
        public override IList<IUnit> AlternativeUnits { get { return this._alternativeUnits.ConvertAll(ToIUnitConverter); } }

        /// <inheritdoc/>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // ConvertAll returns a new list, so appending the default leaves the stored
                // alternatives unchanged. Alternatives [A] give [A, default].
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
