/*
 * Defines the radiation accumulation quantity as a type-checked holder for one default unit and an
 * ordered list of alternative units, all typed as Unit<RadiationAccumulationQuantity>. Code in the
 * same assembly registers units through AddAlternativeUnit and SetDefaultUnit, and both reject any
 * other object. Callers read the units back through the IUnit-typed properties. AvailableUnits
 * merges both sources into one list. This quantity reports itself as an accumulation.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using System;
    using System.Collections.Generic;
    using CommonElements.UnitOfMeasure.Unit;


  
    /// <summary>
    /// Quantity that measures Radiation Accumulation.
    /// </summary>
    public class RadiationAccumulationQuantity : Quantity
    {
        /// <summary>
        /// Keeps units in the order they were added; nothing stops the same unit from being added
        /// twice.
        /// </summary>
        internal List<Unit<RadiationAccumulationQuantity>> _alternativeUnits;
        internal Unit<RadiationAccumulationQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Quantity representing Radiation Accumulation.
        /// </summary>
        internal RadiationAccumulationQuantity() : base("RadiationAccumulation", "Quantity representing Radiation Accumulation.", "Radiation Accumulation")
        {
            // The list is created here so that adding a unit and reading the unit properties both
            // work before any unit is registered.
            this._alternativeUnits = new List<Unit<RadiationAccumulationQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // The is test fails for null as well as for units of other quantities, so both cases
            // throw ArgumentException.
            if (unit is Unit<RadiationAccumulationQuantity>) { this._alternativeUnits.Add(unit as Unit<RadiationAccumulationQuantity>); }
            else { throw new ArgumentException("RadiationAccumulationQuantity units must be of type Unit<RadiationAccumulationQuantity>."); }
        }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // A later call replaces the earlier default, and the default is never added to
            // _alternativeUnits.
            if (unit is Unit<RadiationAccumulationQuantity>) { this._defaultUnit = unit as Unit<RadiationAccumulationQuantity>; }
            else { throw new ArgumentException("RadiationAccumulationQuantity units must be of type Unit<RadiationAccumulationQuantity>."); }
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
                // ConvertAll builds a new list, so appending the default does not change
                // _alternativeUnits. For example, alternatives [A, B] yield [A, B, default].
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
