/*
 * Defines the PSA risk quantity as a holder for one default unit and a list of alternative units,
 * each of type Unit<PSARiskQuantity>. Units come in through the internal AddAlternativeUnit and
 * SetDefaultUnit methods. They go out through the public properties as IUnit lists, and a new list
 * is built on every read.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class PSARiskQuantity : Quantity
    {
        /// <summary>
        /// Starts empty and keeps units in the order they were added; duplicates are not filtered.
        /// </summary>
        internal List<Unit<PSARiskQuantity>> _alternativeUnits;
        internal Unit<PSARiskQuantity> _defaultUnit { get; set; }

        internal PSARiskQuantity() : base("PSARisk",
                                  "Quantity representing PSA risk.", "PSA Risk")
        {
            _alternativeUnits = new List<Unit<PSARiskQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // A null argument fails the is test, so it throws here rather than being stored.
            if (unit is Unit<PSARiskQuantity>)
                _alternativeUnits.Add(unit as Unit<PSARiskQuantity>);
            else
                throw new ArgumentException("PSARiskQuantity units must be of type Unit<PSARiskQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<PSARiskQuantity>)
                _defaultUnit = unit as Unit<PSARiskQuantity>;
            else
                throw new ArgumentException("PSARiskQuantity units must be of type Unit<PSARiskQuantity>.");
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
            get { return _alternativeUnits.ConvertAll(ToIUnitConverter); }
        }

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // Alternatives come first and the default goes last. If no default was set, the
                // last entry is null. A default that was also added as an alternative appears
                // twice.
                var list = _alternativeUnits.ConvertAll(ToIUnitConverter);
                list.Add(DefaultUnit);
                return list;
            }
        }
    }
}
