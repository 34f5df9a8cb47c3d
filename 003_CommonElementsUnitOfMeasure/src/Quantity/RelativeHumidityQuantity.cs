/*
 * Defines the relative humidity quantity as a holder for a default unit and alternative units of
 * type Unit<RelativeHumidityQuantity>, with a type check on each registration. The internal
 * AddAlternativeUnit and SetDefaultUnit store the units, and the overridden properties hand them
 * out as IUnit. AvailableUnits merges the two sources into one list. The quantity is not flagged
 * as an accumulation.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using System;
    using System.Collections.Generic;
    using CommonElements.UnitOfMeasure.Unit;


  

    /// <summary>
    /// Quantity that measures relative humidity.
    /// </summary>
    public class RelativeHumidityQuantity : Quantity
    {
        /// <summary>
        /// Keeps insertion order and does not reject duplicates.
        /// </summary>
        internal List<Unit<RelativeHumidityQuantity>> _alternativeUnits;
        internal Unit<RelativeHumidityQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// A quantity that measures relative humidity.  Dimensionless.
        /// </summary>
        internal RelativeHumidityQuantity() : base("RelativeHumidity", "A quantity that measures relative humidity.  Dimensionless.", "Relative humidity")
        {
            // Starting empty lets every getter call ConvertAll safely before any unit has been
            // added.
            this._alternativeUnits = new List<Unit<RelativeHumidityQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // Null and units of other quantities both fail the is check and throw
            // ArgumentException.
            if (unit is Unit<RelativeHumidityQuantity>) { this._alternativeUnits.Add(unit as Unit<RelativeHumidityQuantity>); }
            else { throw new ArgumentException("RelativeHumidityQuantity units must be of type Unit<RelativeHumidityQuantity>."); }
        }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // A later call replaces the stored default, and the alternatives remain as they were.
            if (unit is Unit<RelativeHumidityQuantity>) { this._defaultUnit = unit as Unit<RelativeHumidityQuantity>; }
            else { throw new ArgumentException("RelativeHumidityQuantity units must be of type Unit<DimensionlessQuantity>."); }
        }
      
        /// <inheritdoc/>
        public override bool IsAccumulation { get { return false; } }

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
                // ConvertAll gives a new list, so appending the default changes only the returned
                // copy. Alternatives [A] yield [A, default].
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
