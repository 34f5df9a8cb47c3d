/*
 * Defines the relative height quantity, holding one default unit and a list of alternative units,
 * each of which must be a Unit<RelativeHeightQuantity>. AddAlternativeUnit and SetDefaultUnit are
 * the only ways to register units, and both throw ArgumentException for other types. The public
 * properties return the units as IUnit. AvailableUnits combines both sets, with the default placed
 * last. The quantity is not an accumulation.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using System;
    using System.Collections.Generic;
    using CommonElements.UnitOfMeasure.Unit;
   



    /// <summary>
    /// Quantity that measures Relative Height.
    /// </summary>
    public class RelativeHeightQuantity : Quantity
    {
        /// <summary>
        /// Entries stay in insertion order, and adding the same unit twice stores it twice.
        /// </summary>
        internal List<Unit<RelativeHeightQuantity>> _alternativeUnits;
        internal Unit<RelativeHeightQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Quantity representing Relative Height.
        /// </summary>
        internal RelativeHeightQuantity() : base("RelativeHeight", "Quantity representing Relative Height.", "Relative Height")
        {
            // An empty list from the start means AlternativeUnits returns an empty result rather
            // than failing.
            this._alternativeUnits = new List<Unit<RelativeHeightQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // Because is evaluates to false for null, a null unit is rejected the same way as a
            // wrong type.
            if (unit is Unit<RelativeHeightQuantity>) { this._alternativeUnits.Add(unit as Unit<RelativeHeightQuantity>); }
            else { throw new ArgumentException("RelativeHeightQuantity units must be of type Unit<RelativeHeightQuantity>."); }
        }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // Assigning again replaces the earlier default without touching the alternatives.
            if (unit is Unit<RelativeHeightQuantity>) { this._defaultUnit = unit as Unit<RelativeHeightQuantity>; }
            else { throw new ArgumentException("RelativeHeightQuantity units must be of type Unit<RelativeHeightQuantity>."); }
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
                // Builds a separate list on every read, so changes by the caller do not reach
                // _alternativeUnits. For example, [A, B] becomes [A, B, default].
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
