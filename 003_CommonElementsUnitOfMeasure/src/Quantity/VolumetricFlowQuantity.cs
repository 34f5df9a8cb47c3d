/*
 * Keeps the units for the volumetric flow quantity, volume per unit time. It is the only quantity
 * in this group whose IsAccumulation returns true; its other members match the other quantities
 * here. The internal setters accept only a Unit<VolumetricFlowQuantity> and throw
 * ArgumentException for anything else, and the public properties return IUnit lists built from the
 * stored fields.
 */
using CommonElements.UnitOfMeasure.Unit;
using System;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of volumetric flow (E.g. Volume per unit time).
    /// </summary>
    public class VolumetricFlowQuantity : Quantity
    {
        internal List<Unit<VolumetricFlowQuantity>> _alternativeUnits = new List<Unit<VolumetricFlowQuantity>>();
        
        internal Unit<VolumetricFlowQuantity> _defaultUnit { get; set; }  

        internal VolumetricFlowQuantity() : base("VolumetricFlow", "Quantity representing a transfer of volume per unit time.", "Flow rate")
        {
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<VolumetricFlowQuantity> typedUnit)
            {
                // Appended in call order, with no check for duplicates.
                _alternativeUnits.Add(typedUnit);
                return;
            }
            throw new ArgumentException("VolumetricFlowQuantity units must be of type Unit<VolumetricFlowQuantity>.");
        }

        /// <summary>
        /// True here, while every other quantity in this group returns false.
        /// </summary>
        public override bool IsAccumulation => true;

        public override bool IsEnumeratedIntQualitativeQuantity => false;

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<VolumetricFlowQuantity> typedUnit)
            {
                // Overwrites any earlier default, and a null argument throws instead of clearing
                // it.
                _defaultUnit = typedUnit;
                return;
            }
            throw new ArgumentException("VolumetricFlowQuantity units must be of type Unit<VolumetricFlowQuantity>.");
        }

        public override IUnit DefaultUnit => _defaultUnit;

        public override IList<IUnit> AlternativeUnits => _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<VolumetricFlowQuantity>);

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // Example: alternatives A and B with default D give a new list [A, B, D];
                // appending never touches _alternativeUnits.
                List<IUnit> units = _alternativeUnits.ConvertAll<IUnit>(ToIUnitConverter<VolumetricFlowQuantity>);
                units.Add(DefaultUnit);
                return units;
            }
        }
    }
}
