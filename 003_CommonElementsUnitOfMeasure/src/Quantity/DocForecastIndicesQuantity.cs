using System;
using System.Collections.Generic;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Quantity
{
    /// <summary>
    /// Represents a quantity of DOC forecast indices.
    /// </summary>
    public class DocForecastIndicesQuantity : Quantity
    {
        internal List<Unit<DocForecastIndicesQuantity>> _alternativeUnits;
        internal Unit<DocForecastIndicesQuantity> _defaultUnit { get; set; }

        internal DocForecastIndicesQuantity() :
            base("DocForecastIndices", "Quantity representing DOC forecast indices.", "DOC Forecast Indices")
        {
            _alternativeUnits = [];
        }

        internal override void AddAlternativeUnit(object unit)
        {
            if (unit is Unit<DocForecastIndicesQuantity>)
            {
                _alternativeUnits.Add(unit as Unit<DocForecastIndicesQuantity>);
                return;
            }
            throw new ArgumentException($"{nameof(DocForecastIndicesQuantity)} units must be of type Unit<{nameof(DocForecastIndicesQuantity)}>.");
        }

        internal override void SetDefaultUnit(object unit)
        {
            if (unit is Unit<DocForecastIndicesQuantity>)
            {
                _defaultUnit = unit as Unit<DocForecastIndicesQuantity>;
                return;
            }
            throw new ArgumentException($"{nameof(DocForecastIndicesQuantity)} units must be of type Unit<{nameof(DocForecastIndicesQuantity)}>.");
        }

        /// <summary>
        /// Returns the Flag if the class is an accumulation of the linked unit of measure.
        /// </summary>
        public override bool IsAccumulation => false;

        /// <summary>
        /// Return the Flag if the class is a qualitative quantity.
        /// </summary>
        public override bool IsEnumeratedIntQualitativeQuantity => false;


        /// <summary>
        /// Returns the default unit for this quantity.
        /// </summary>
        public override IUnit DefaultUnit => _defaultUnit;

        /// <summary>
        /// Returns the list of alternative units for this quantity.
        /// </summary>
        public override IList<IUnit> AlternativeUnits =>
            _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<DocForecastIndicesQuantity>);

        /// <summary>
        /// Returns the list of available units for this quantity.
        /// </summary>
        public override IList<IUnit> AvailableUnits
        {
            get
            {
                var result = _alternativeUnits.ConvertAll(Quantity.ToIUnitConverter<DocForecastIndicesQuantity>);
                result.Add(DefaultUnit);
                return result;
            }
        }
    }
}
