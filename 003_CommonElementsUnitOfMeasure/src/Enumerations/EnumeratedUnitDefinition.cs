using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Enumerations
{
    /// <summary>
    /// Representation of an enumerated unit definition. This class allows for "custom" conversion types where enum instances have a defined "datavalue" that can be converted values to.
    /// </summary>
    public abstract class EnumeratedUnitDefinition
    {
        /// <summary>
        /// Collection of members for EnumeratedUnit 
        /// </summary>
        private List<EnumInstance> _members = new List<EnumInstance>();

        /// <summary>
        /// The settable specification of the units of measure that the enumeration is related to. 
        /// </summary>
        public IUnit RelatedUnit { get; set; }

        /// <summary>
        /// The collection of members defined for the enumeration.
        /// </summary>
        public List<EnumInstance> Members { get { return _members; } }

        /// <summary>
        /// Initialises the enumerated unit definition with its related unit.
        /// </summary>
        /// <param name="relatedUnit"></param>
        public EnumeratedUnitDefinition(IUnit relatedUnit)
        {
            RelatedUnit = relatedUnit;
        }

        /// <summary>
        /// Abstract function for initialising members.
        /// </summary>
        public abstract void InitialiseMembers();

        /// <summary>
        /// An instance of an enumeration definition and the display value that represents it. Can be used to look up display values of a particular enumeration within an enumeration definition.
        /// </summary>
        public class EnumInstance
        {
            public string DisplayValue { get; set; }
            public long DataValue { get; set; }
        }
    }
}
