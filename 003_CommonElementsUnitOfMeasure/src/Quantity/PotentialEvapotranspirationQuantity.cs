/*
 * Defines the potential evapotranspiration quantity and keeps its default unit and alternative
 * units typed as Unit<PotentialEvapotranspirationQuantity>. Setup goes through AddAlternativeUnit
 * and SetDefaultUnit, which check the runtime type first. Reads go through DefaultUnit,
 * AlternativeUnits and AvailableUnits, which expose the same units as IUnit.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class PotentialEvapotranspirationQuantity : Quantity
    {
        /// <summary>
        /// Filled only through AddAlternativeUnit, which appends; nothing in this class removes
        /// entries.
        /// </summary>
        internal List<Unit<PotentialEvapotranspirationQuantity>> _alternativeUnits;
        internal Unit<PotentialEvapotranspirationQuantity> _defaultUnit { get; set; }

        internal PotentialEvapotranspirationQuantity() : base("PotentialEvapotranspiration",
                                  "Quantity representing Potential Evapotranspiration.", "Potential Evapotranspiration")
        {
            _alternativeUnits = new List<Unit<PotentialEvapotranspirationQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // The as cast cannot yield null here, because the is test has already shown that the
            // argument is a non-null Unit<PotentialEvapotranspirationQuantity>.
            if (unit is Unit<PotentialEvapotranspirationQuantity>)
                _alternativeUnits.Add(unit as Unit<PotentialEvapotranspirationQuantity>);
            else
                throw new ArgumentException("PotentialEvapotranspirationQuantity units must be of type Unit<PotentialEvapotranspirationQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<PotentialEvapotranspirationQuantity>)
                _defaultUnit = unit as Unit<PotentialEvapotranspirationQuantity>;
            else
                throw new ArgumentException("PotentialEvapotranspirationQuantity units must be of type Unit<PotentialEvapotranspirationQuantity>.");
        }

        public override bool IsAccumulation
        {
            get { return false; }
        }
        public override bool IsEnumeratedIntQualitativeQuantity
        {
            get { return false; }
        }
        public override IUnit DefaultUnit
        {
            // Returns null until SetDefaultUnit has been given a valid unit.
            get { return _defaultUnit; }
        }
        public override IList<IUnit> AlternativeUnits
        {
            get { return _alternativeUnits.ConvertAll(ToIUnitConverter); }
        }

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // For example, with alternatives A and B and default D, the result is [A, B, D].
                var list = _alternativeUnits.ConvertAll(ToIUnitConverter);
                list.Add(DefaultUnit);
                return list;
            }
        }
    }
}
