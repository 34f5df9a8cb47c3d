/*
 * Holds the units for the TQ index quantity. Internal code adds alternative units and sets a
 * default through two setters, and both throw ArgumentException for anything that is not a
 * Unit<TQIndexQuantity>, null included. The public properties return IUnit copies built from these
 * fields.
 */
using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;
namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents the TQ-Index, a stability index for low-topped convective instability.
    /// </summary>
    public class TQIndexQuantity : Quantity
    {
        internal List<Unit<TQIndexQuantity>> _alternativeUnits = new List<Unit<TQIndexQuantity>>();

        internal Unit<TQIndexQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// The internal constructor means instances can only be created inside this assembly; it
        /// passes three fixed strings to the base constructor.
        /// </summary>
        internal TQIndexQuantity() : base("TQIndex", "Stability index cabable of resolving low-topped convective instability.  Values above 12 indicate potential instability events.", "Stability index cabable of resolving low-topped convective instability.")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<TQIndexQuantity> typedUnit)
            {
                // There is no duplicate check: adding the same unit twice leaves two entries, and
                // both show up in AlternativeUnits and AvailableUnits.
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("TQIndexQuantity units must be of type Unit<TQIndexQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<TQIndexQuantity> typedUnit)
            {
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("TQIndexQuantity units must be of type Unit<TQIndexQuantity>.");
        }

        public override bool IsAccumulation => false;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<TQIndexQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // Example: alternatives A and B with default D yield a new list [A, B, D]; with no
                // default set, the last entry is null.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<TQIndexQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
