/*
 * Provides the shared base for every quantity: the three descriptive strings set by the
 * constructor and the abstract unit members that each subclass implements for its own Unit<T>
 * type. The static ToIUnitConverter is the converter that subclasses pass to List.ConvertAll to
 * expose their typed units as IUnit.
 */
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public abstract class Quantity : IQuantity
    {
        // IUnit Converter
        public static IUnit ToIUnitConverter<T>(Unit<T> val) where T : Quantity
        {
            // An implicit upcast; used as a method group, it matches the Converter<Unit<T>, IUnit>
            // delegate that ConvertAll expects.
            return val;
        }

        // Members
        public string Name
        {
            get { return _name; }
        }
        public string Description
        {
            get { return _description; }
        }
        public string MeasuredQuantityDesc
        {
            get { return _measuredQuantityDesc; }
        }

        internal abstract void AddAlternativeUnit(object unit);
        internal abstract void SetDefaultUnit(object unit);
        public abstract IUnit DefaultUnit { get; }
        public abstract IList<IUnit> AlternativeUnits { get; }
        public abstract IList<IUnit> AvailableUnits { get; }
        public abstract bool IsAccumulation { get; }
        public abstract bool IsEnumeratedIntQualitativeQuantity { get; }
        /// <summary>
        /// The setters are internal, so outside the assembly these values can only be read through
        /// Name, Description and MeasuredQuantityDesc.
        /// </summary>
        internal string _name { get; set; }
        internal string _description { get; set; }
        internal string _measuredQuantityDesc { get; set; }
        // Constructor
        protected Quantity(string name, string description,  string measuredQtyDesc)
        {
            _name = name;
            _description = description;
            _measuredQuantityDesc = measuredQtyDesc;
        }
    }
}
