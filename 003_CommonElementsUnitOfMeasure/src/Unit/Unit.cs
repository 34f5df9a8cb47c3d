using System;
using CommonElements.UnitOfMeasure.Conversion;
using CommonElements.UnitOfMeasure.Quantity;

namespace CommonElements.UnitOfMeasure.Unit
{
    /// <summary>
    /// A unit of the quantity TQ, converted to and from the quantity's default unit.
    /// </summary>
    public class Unit<TQ> : IUnit where TQ : Quantity.Quantity
    {
        private readonly UnitConverterFactory _toDefault;

        internal Unit(string nameSingular, string namePlural, string description, string symbol, UnitConverterFactory toDefault)
        {
            NameSingular = nameSingular;
            NamePlural = namePlural;
            Description = description;
            Symbol = symbol;
            _toDefault = toDefault;
        }

        public string NameSingular { get; }
        public string NamePlural { get; }
        public string Description { get; }
        public string Symbol { get; }

        public IQuantity Quantity => Quantities.GetQuantityByType(typeof(TQ));

        /// <summary>
        /// A new converter from this unit to the quantity's default unit.
        /// </summary>
        public UnitConverter ToDefaultConverter => _toDefault();

        /// <summary>
        /// Converts to the default unit, then from the default unit to the target; a unit of another
        /// quantity is refused.
        /// </summary>
        public UnitConverter GetConverterTo(IUnit targetUnit)
        {
            if (!IsCompatible(targetUnit))
                throw new ArgumentException($"{NameSingular} ({Quantity.Name}) cannot be converted to {targetUnit?.NameSingular} ({targetUnit?.Quantity?.Name}).");
            return targetUnit.ToDefaultConverter.Inverse().Concatenate(ToDefaultConverter);
        }

        public bool IsCompatible(IUnit targetUnit) => targetUnit != null && targetUnit.Quantity == Quantity;
    }
}
