/*
 * Defines the power line fire risk quantity, which stores a default unit and a list of alternative
 * units, both restricted to Unit<PowerLineFireRiskQuantity>. Callers inside the assembly register
 * units through the two internal methods. Public callers read them back as IUnit, either
 * separately or combined in AvailableUnits.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class PowerLineFireRiskQuantity : Quantity
    {
        internal List<Unit<PowerLineFireRiskQuantity>> _alternativeUnits;
        internal Unit<PowerLineFireRiskQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// The constructor is internal, so code outside this assembly cannot create new instances.
        /// </summary>
        internal PowerLineFireRiskQuantity() : base("PowerLineFireRisk",
                                  "Quantity representing Power Line Fire Risk.", "Power Line Fire Risk")
        {
            _alternativeUnits = new List<Unit<PowerLineFireRiskQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // A unit typed for another quantity, such as Unit<PressureQuantity>, fails this test
            // and throws.
            if (unit is Unit<PowerLineFireRiskQuantity>)
                _alternativeUnits.Add(unit as Unit<PowerLineFireRiskQuantity>);
            else
                throw new ArgumentException("PowerLineFireRiskQuantity units must be of type Unit<PowerLineFireRiskQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            // Follows the same type check as AddAlternativeUnit, so a rejected unit leaves the
            // current default unchanged.
            if (unit is Unit<PowerLineFireRiskQuantity>)
                _defaultUnit = unit as Unit<PowerLineFireRiskQuantity>;
            else
                throw new ArgumentException("PowerLineFireRiskQuantity units must be of type Unit<PowerLineFireRiskQuantity>.");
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
                // Reads DefaultUnit through the property, which returns _defaultUnit already
                // upcast to IUnit.
                var list = _alternativeUnits.ConvertAll(ToIUnitConverter);
                list.Add(DefaultUnit);
                return list;
            }
        }
    }
}
