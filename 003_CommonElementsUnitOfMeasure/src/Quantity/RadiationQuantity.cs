/*
 * Defines the radiation quantity, which holds one default unit and any number of alternative
 * units, each required to be a Unit<RadiationQuantity>. Units enter only through the internal
 * AddAlternativeUnit and SetDefaultUnit, which throw for anything else. The public properties hand
 * the units out as IUnit, and AvailableUnits joins the two sets. Unlike the accumulation
 * quantities, this one reports IsAccumulation as false.
 */
namespace CommonElements.UnitOfMeasure.Quantity
{
    using System;
    using System.Collections.Generic;
    using CommonElements.UnitOfMeasure.Unit;


  
    /// <summary>
    /// Quantity that measures power on a surface.
    /// </summary>
    public class RadiationQuantity : Quantity
    {
        /// <summary>
        /// Registration order is kept and duplicates are not filtered.
        /// </summary>
        internal List<Unit<RadiationQuantity>> _alternativeUnits;
        internal Unit<RadiationQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Quantity representing power incident on a surface.
        /// </summary>
        internal RadiationQuantity() : base("Radiation", "Quantity representing power incident on a surface.", "Radiation")
        {
            // Starting with an empty list lets AlternativeUnits return an empty result instead of
            // failing when no alternatives exist.
            this._alternativeUnits = new List<Unit<RadiationQuantity>>();
        }

        /// <inheritdoc/>
        internal override void AddAlternativeUnit(object unit)
        {
            // A null argument is not a Unit<RadiationQuantity>, so it takes the throwing branch.
            if (unit is Unit<RadiationQuantity>) { this._alternativeUnits.Add(unit as Unit<RadiationQuantity>); }
            else { throw new ArgumentException("RadiationQuantity units must be of type Unit<RadiationQuantity>."); }
        }

        /// <inheritdoc/>
        internal override void SetDefaultUnit(object unit)
        {
            // Overwrites any previous default and leaves the alternatives list as it was.
            if (unit is Unit<RadiationQuantity>) { this._defaultUnit = unit as Unit<RadiationQuantity>; }
            else { throw new ArgumentException("RadiationQuantity units must be of type Unit<RadiationQuantity>."); }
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
                // Each read produces a fresh list, so callers can change the result without
                // touching this quantity. The default is always the last entry.
                List<IUnit> availableUnits = this._alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(this.DefaultUnit);
                return availableUnits;
            }
        }
    }
}
