/*
 * Defines the snow water equivalent quantity, which keeps one default unit and an ordered list of
 * alternative units, each checked to be a Unit<SnowWaterEquivalentQuantity>. Units are registered
 * through the internal setters, which throw ArgumentException for any other object. They are read
 * back through the IUnit-typed properties, and AvailableUnits returns both sets together. Like
 * rainfall, this quantity reports itself as an accumulation.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using System.Collections.Generic;
    using System;
    using CommonElements.UnitOfMeasure.Unit;


  


    /// <summary>
    /// Quantity that measures Snow Water Equivalent.
    /// </summary>
    public class SnowWaterEquivalentQuantity : Quantity
    {
        /// <summary>
        /// The order of registration is kept, and the same unit can appear more than once.
        /// </summary>
        internal List<Unit<SnowWaterEquivalentQuantity>> _alternativeUnits;
        internal Unit<SnowWaterEquivalentQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Quantity representing Snow Water Equivalent.
        /// </summary>
        internal SnowWaterEquivalentQuantity() : base("SnowWaterEquivalent", "Quantity representing Snow Water Equivalent.", "Snow Water Equivalent")
        {
            // The list exists from construction, so the unit properties work even when no
            // alternatives are registered.
            this._alternativeUnits = new List<Unit<SnowWaterEquivalentQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // A null argument fails the is test and therefore throws, just like a unit of another
            // quantity.
            if (unit is Unit<SnowWaterEquivalentQuantity>) { this._alternativeUnits.Add(unit as Unit<SnowWaterEquivalentQuantity>); }
            else { throw new ArgumentException("SnowWaterEquivalentQuantity units must be of type Unit<SnowWaterEquivalentQuantity>."); }
        }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // Replaces any earlier default; the default is stored apart from the alternatives
            // list.
            if (unit is Unit<SnowWaterEquivalentQuantity>) { this._defaultUnit = unit as Unit<SnowWaterEquivalentQuantity>; }
            else { throw new ArgumentException("SnowWaterEquivalentQuantity units must be of type Unit<SnowWaterEquivalentQuantity>."); }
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
                // A new list is built on each read, so appending the default does not change
                // _alternativeUnits. For example, [A, B] gives [A, B, default].
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
