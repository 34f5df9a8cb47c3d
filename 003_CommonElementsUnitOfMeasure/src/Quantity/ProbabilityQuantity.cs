/*
 * Defines the probability quantity, which holds a default unit and alternative units limited to
 * Unit<ProbabilityQuantity>. The internal methods validate and store units. The public properties
 * combine them and convert them to IUnit for callers.
 */
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class ProbabilityQuantity : Quantity
    {
        internal List<Unit<ProbabilityQuantity>> _alternativeUnits;
        internal Unit<ProbabilityQuantity> _defaultUnit { get; set; }

        /// <summary>
        /// Name is "Probability", which is the string that Quantities.FindByName must be given to
        /// find this instance.
        /// </summary>
        internal ProbabilityQuantity() : base("Probability",
                                  "Quantity representing probability.", "Probability")
        {
            _alternativeUnits = new List<Unit<ProbabilityQuantity>>();
        }

        internal override void AddAlternativeUnit(object unit)
        {
            // Without this check the list's element type would reject a wrong unit only at compile
            // time; because the parameter is object, the check is done at run time instead.
            if (unit is Unit<ProbabilityQuantity>)
                _alternativeUnits.Add(unit as Unit<ProbabilityQuantity>);
            else
                throw new System.ArgumentException("ProbabilityQuantity units must be of type Unit<ProbabilityQuantity>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<ProbabilityQuantity>)
                _defaultUnit = unit as Unit<ProbabilityQuantity>;
            else
                throw new System.ArgumentException("ProbabilityQuantity units must be of type Unit<ProbabilityQuantity>.");
        }

        public override bool IsAccumulation
        {
            get { return false; }
        }
        /// <summary>
        /// Both flags are constants for this class, so setting or adding units never changes them.
        /// </summary>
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
            // Each element is passed through Quantity.ToIUnitConverter, which returns the same
            // unit as IUnit.
            get { return _alternativeUnits.ConvertAll(ToIUnitConverter); }
        }

        public override IList<IUnit> AvailableUnits
        {
            get
            {
                // If the default was never set, the returned list ends with a null entry.
                var list = _alternativeUnits.ConvertAll(ToIUnitConverter);
                list.Add(DefaultUnit);
                return list;
            }
        }
    }
}
