/*
 * Defines the Penman daily evaporation quantity, which holds a default unit and alternative units
 * that must be Unit<PenmanDailyEvaporationQuantity>. The two internal setters reject any other
 * type with ArgumentException. The public getters upcast the stored units to IUnit through
 * Quantity.ToIUnitConverter.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class PenmanDailyEvaporationQuantity : Quantity
    {
        internal List<Unit<PenmanDailyEvaporationQuantity>> _alternativeUnits;
        internal Unit<PenmanDailyEvaporationQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// The first base argument becomes Name, which Quantities.FindByName compares exactly. Here
        /// a lookup of "PenmanDailyEvaporation" matches, but "Penman Daily Evaporation" does not.
        /// </summary>
        internal PenmanDailyEvaporationQuantity() : base("PenmanDailyEvaporation",
                                  "Quantity representing Penman Daily Evaporation.", "Penman Daily Evaporation")
        {
            _alternativeUnits = new List<Unit<PenmanDailyEvaporationQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<PenmanDailyEvaporationQuantity>)
                _alternativeUnits.Add(unit as Unit<PenmanDailyEvaporationQuantity>);
            else
                throw new ArgumentException("PenmanDailyEvaporationQuantity units must be of type Unit<PenmanDailyEvaporationQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            // Each call replaces the previous default, so the last valid unit passed wins.
            if (unit is Unit<PenmanDailyEvaporationQuantity>)
                _defaultUnit = unit as Unit<PenmanDailyEvaporationQuantity>;
            else
                throw new ArgumentException("PenmanDailyEvaporationQuantity units must be of type Unit<PenmanDailyEvaporationQuantity>.");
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
            get { return _defaultUnit; }
        }
        public override IList<IUnit> AlternativeUnits
        {
            // ConvertAll returns a new list, so callers who add to or remove from it leave
            // _alternativeUnits unchanged.
            get { return _alternativeUnits.ConvertAll(ToIUnitConverter); }
        }

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var list = _alternativeUnits.ConvertAll(ToIUnitConverter);
                list.Add(DefaultUnit);
                return list;
            }
        }
    }
}
