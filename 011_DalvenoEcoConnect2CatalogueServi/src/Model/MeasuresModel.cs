/*
 * Holds the product measures and maps each resolved unit back to its measure. Both the constructor
 * and Refresh ask UnitHelper for the unit matching a measure's physical property and measure name.
 * They store that unit on the measure's Units property and register the first measure found for
 * each unit in a reverse lookup. Measures with no matching unit are still listed but cannot be
 * reached through GetMeasureForUnit.
 */
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Unit;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalveno.EcoConnect2.CatalogueService.Model
{
    public class MeasuresModel
    {
        /// <summary>
        /// The model owns this list; Refresh refills it in place rather than replacing it.
        /// </summary>
        private List<ProductMeasure> _measures = new List<ProductMeasure>();
        /// <summary>
        /// Keyed by unit and holding the first measure seen for it; later measures with the same
        /// unit appear only in the list.
        /// </summary>
        private Dictionary<IUnit, ProductMeasure> _reverseLookup = new Dictionary<IUnit, ProductMeasure>();

        public MeasuresModel(List<ProductMeasure> measures)
        {
            foreach (ProductMeasure m in measures)
            {
                IUnit u = UnitHelper.FindUnitForMeasure(m.PhysicalPropertyName, m.MeasureName);
                if (u != null)
                {
                    m.Units = u;
                    if (!_reverseLookup.ContainsKey(u))
                    {
                        _reverseLookup.Add(u, m);
                    }
                }
                _measures.Add(m);
            }
        }

        /// <summary>
        /// An unknown unit throws rather than returning null, so callers need a unit that came from
        /// a measure in this model.
        /// </summary>
        public ProductMeasure GetMeasureForUnit(IUnit unit)
        {
            if (_reverseLookup.ContainsKey(unit))
            {
                return _reverseLookup[unit];
            }
            else
            {
                throw new Exception("Suitable measure not found for this unit.");
            }
        }

        public void Clear()
        {
            _measures?.Clear();
            NotifyModelChanged();
        }

        public void Refresh(List<ProductMeasure> measures)
        {
            // Both collections are emptied before rebuilding, so no entry from the old set
            // survives.
            _measures.Clear();
            _reverseLookup.Clear();
            foreach (ProductMeasure m in measures)
            {
                IUnit u = UnitHelper.FindUnitForMeasure(m.PhysicalPropertyName, m.MeasureName);
                if (u != null)
                {
                    m.Units = u;
                    if (!_reverseLookup.ContainsKey(u))
                    {
                        _reverseLookup.Add(u, m);
                    }
                }
                _measures.Add(m);
            }
            NotifyModelChanged();
        }

        public event EventHandler ModelChanged;

        private void NotifyModelChanged()
        {
            ModelChanged?.Invoke(this, new EventArgs());
        }

        public ProductMeasure GetById(long measureId)
        {
            // Returns null when no measure has the id; SingleOrDefault throws if two measures
            // share it.
            ProductMeasure m = _measures.SingleOrDefault(m => m.Id == measureId);
            if (m != null)
            {
                return m;
            }
            return null;
        }

        public List<ProductMeasure> GetAll()
        {
            // Returns the internal list, which a later Refresh clears and refills in place.
            return _measures;
        }
    }
}
