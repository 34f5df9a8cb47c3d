/*
 * Defines the soil moisture index quantity as a type-checked store for one default unit and a list
 * of alternative units, all of type Unit<SoilMoistureIndexQuantity>. The internal
 * AddAlternativeUnit and SetDefaultUnit validate and save the units. The overridden properties
 * expose them as IUnit, separately or merged in AvailableUnits. The quantity reports that it is
 * not an accumulation.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using System;
    using System.Collections.Generic;
    using CommonElements.UnitOfMeasure.Unit;


    /// <summary>
    /// Quantity that measures Soil Moisture Index.
    /// </summary>
    public class SoilMoistureIndexQuantity : Quantity
    {
        /// <summary>
        /// Units stay in the order they were added, and duplicates are kept.
        /// </summary>
        internal List<Unit<SoilMoistureIndexQuantity>> _alternativeUnits;
        internal Unit<SoilMoistureIndexQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Quantity representing Soil Moisture Index.
        /// </summary>
        internal SoilMoistureIndexQuantity() : base("SoilMoistureIndex", "Quantity representing Soil Moisture Index.", "Soil Moisture Index")
        {
            // Creating the list here means the getters can call ConvertAll before any unit has
            // been registered.
            this._alternativeUnits = new List<Unit<SoilMoistureIndexQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // The is check rejects both null and units belonging to other quantities by throwing
            // ArgumentException.
            if (unit is Unit<SoilMoistureIndexQuantity>) { this._alternativeUnits.Add(unit as Unit<SoilMoistureIndexQuantity>); }
            else { throw new ArgumentException("SoilMoistureIndexQuantity units must be of type Unit<SoilMoistureIndexQuantity>."); }
        }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // A later default overwrites the earlier one and is not placed in _alternativeUnits.
            if (unit is Unit<SoilMoistureIndexQuantity>) { this._defaultUnit = unit as Unit<SoilMoistureIndexQuantity>; }
            else { throw new ArgumentException("SoilMoistureIndexQuantity units must be of type Unit<SoilMoistureIndexQuantity>."); }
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
                // Because ConvertAll returns a new list, adding the default affects only the
                // returned copy. Alternatives [A] produce [A, default], so the default always
                // comes last.
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
