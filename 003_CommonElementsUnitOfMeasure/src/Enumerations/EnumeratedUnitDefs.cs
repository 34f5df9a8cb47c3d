using System.Collections.Generic;
using System.Linq;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Enumerations
{
    /// <summary>
    /// Static list of enumerated units defined within the application.
    /// </summary>
    public static class EnumeratedUnitDefs
    {
        private static List<EnumeratedUnitDefinition> _defs = new List<EnumeratedUnitDefinition>();

        /// <summary>
        /// If an enumerated unit definition has not been defined, this will add and save the definition in the static list.
        /// </summary>
        /// <param name="definition"></param>
        public static void AddDefinition(EnumeratedUnitDefinition definition)
        {
            EnumeratedUnitDefinition? existing = _defs.FirstOrDefault(p => p.RelatedUnit == definition.RelatedUnit);
            if (existing == null)
            {
                definition.InitialiseMembers();
                _defs.Add(definition);
            }
        }

        /// <summary>
        /// Returns an enumeration definition based on the related input unit.
        /// </summary>
        /// <param name="relatedUnit"></param>
        /// <returns></returns>
        public static EnumeratedUnitDefinition? GetEnumeration(IUnit relatedUnit)
        {
            return _defs.FirstOrDefault(p => p.RelatedUnit == relatedUnit);
        }
    }
}
