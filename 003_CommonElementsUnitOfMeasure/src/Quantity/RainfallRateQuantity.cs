/*
 * Defines the rainfall rate quantity, which stores a default unit and alternative units typed as
 * Unit<RainfallRateQuantity>. Both internal setters route their argument through AddUnit, which
 * checks the type and casts it. The public properties then expose the stored units as IUnit. The
 * constructor is public, and the quantity is not an accumulation.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Quantity that measures an amount of rainfall rate.
    /// </summary>
    public class RainfallRateQuantity : Quantity
    {
        /// <summary>
        /// Set only through SetDefaultUnit.
        /// </summary>
        private Unit<RainfallRateQuantity> _defaultUnit;
        /// <summary>
        /// The reference is readonly, but the list itself grows through AddAlternativeUnit.
        /// </summary>
        private readonly List<Unit<RainfallRateQuantity>> _alternativeUnits;

        /// <summary>
        /// Initializes a new instance of the <see cref="RainfallRateQuantity"/> class.
        /// </summary>
        public RainfallRateQuantity() : base(name: "RainfallRate", description: "Quantity representing an amount of rainfall rate ", measuredQtyDesc: "Rainfall Rate")
        {
            _alternativeUnits = new List<Unit<RainfallRateQuantity>>();
        }

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll(ToIUnitConverter);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // Because this is a new list from ConvertAll, appending the default leaves
                // _alternativeUnits unchanged.
                var availableUnits = _alternativeUnits.ConvertAll(ToIUnitConverter);
                availableUnits.Add(_defaultUnit);

                return availableUnits;
            }
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        internal override void AddAlternativeUnit(object unit)
        {
            _alternativeUnits.Add(AddUnit(unit));
        }

        internal override void SetDefaultUnit(object unit)
        {
            // A second call replaces the first default.
            _defaultUnit = AddUnit(unit);
        }

        /// <summary>
        /// Despite its name, AddUnit stores nothing. It only validates the argument and returns it
        /// cast, and the caller decides where the unit goes.
        /// </summary>
        private Unit<RainfallRateQuantity> AddUnit(object unit)
        {
            // The pattern also fails on null, so a null unit throws here.
            if (!(unit is Unit<RainfallRateQuantity> u))
            {
                throw new ArgumentException("RainfallRateQuantity units must be of type Unit<RainfallRateQuantity>");
            }
            return u;
        }
    }
}
