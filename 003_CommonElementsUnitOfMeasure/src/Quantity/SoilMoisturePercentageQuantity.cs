/*
 * Defines the soil moisture percentage quantity, which holds a default unit and a list of
 * alternative units required to be Unit<SoilMoisturePercentageQuantity>. Registration goes through
 * the internal AddAlternativeUnit and SetDefaultUnit, and both throw ArgumentException for any
 * other argument. The public properties convert the stored units to IUnit. AvailableUnits appends
 * the default after the alternatives. The quantity is not an accumulation.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using System;
    using System.Collections.Generic;
    using CommonElements.UnitOfMeasure.Unit;


   

    /// <summary>
    /// Quantity that measures moisture content of soil.
    /// </summary>
    public class SoilMoisturePercentageQuantity : Quantity
    {
        /// <summary>
        /// Keeps the order of addition and does not filter out repeated units.
        /// </summary>
        internal List<Unit<SoilMoisturePercentageQuantity>> _alternativeUnits;
        internal Unit<SoilMoisturePercentageQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Quantity representing a soil moisture content as percentage.
        /// </summary>
        internal SoilMoisturePercentageQuantity() : base("SoilMoisturePercentage", "Quantity representing a soil moisture content as percentage.", "SoilMoisturePercentage")
        {
            // An empty list from the start lets AlternativeUnits and AvailableUnits work before
            // any unit is added.
            this._alternativeUnits = new List<Unit<SoilMoisturePercentageQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // Null fails the is test too, so passing null throws rather than adding an empty
            // entry.
            if (unit is Unit<SoilMoisturePercentageQuantity>) { this._alternativeUnits.Add(unit as Unit<SoilMoisturePercentageQuantity>); }
            else { throw new ArgumentException("SoilMoisturePercentageQuantity units must be of type Unit<SoilMoisturePercentageQuantity>."); }
        }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // Calling this again replaces the previous default; the alternatives are left
            // unchanged.
            if (unit is Unit<SoilMoisturePercentageQuantity>) { this._defaultUnit = unit as Unit<SoilMoisturePercentageQuantity>; }
            else { throw new ArgumentException("SoilMoisturePercentageQuantity units must be of type Unit<SoilMoisturePercentageQuantity>."); }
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
                // Each read creates a new list, so callers may modify the result without affecting
                // this quantity. For example, [A, B] becomes [A, B, default].
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
