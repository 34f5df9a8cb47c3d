/*
 * Defines the pressure quantity, which holds units of type Unit<PressureQuantity>: one default and
 * any number of alternatives. The type checks in the internal setters stop units of other
 * quantities from being mixed in. The getters return lists built fresh on each call.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class PressureQuantity : Quantity
    {
        internal List<Unit<PressureQuantity>> _alternativeUnits;
        internal Unit<PressureQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// The strings set Name, Description and MeasuredQuantityDesc in that order;
        /// FindByName("Pressure") matches this instance.
        /// </summary>
        internal PressureQuantity() : base("Pressure",
                                  "Quantity representing a pressure.", "Pressure")
        {
            _alternativeUnits = new List<Unit<PressureQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<PressureQuantity>)
                _alternativeUnits.Add(unit as Unit<PressureQuantity>);
            else
                throw new ArgumentException("PressureQuantity units must be of type Unit<PressureQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            // Throwing for a non-matching object, including null, keeps _defaultUnit either unset
            // or a Unit<PressureQuantity>.
            if (unit is Unit<PressureQuantity>)
                _defaultUnit = unit as Unit<PressureQuantity>;
            else
                throw new ArgumentException("PressureQuantity units must be of type Unit<PressureQuantity>.");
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
            // Exposes the stored unit upcast to IUnit.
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
                // Starts from a copy of the alternatives, so adding the default here does not
                // change _alternativeUnits.
                var list = _alternativeUnits.ConvertAll(ToIUnitConverter);
                list.Add(DefaultUnit);
                return list;
            }
        }
    }
}
