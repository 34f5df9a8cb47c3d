/*
 * Holds the forecast models and looks them up by name or id, raising ModelChanged on Refresh and
 * Clear. The constructor copies the given models into its own list, while Refresh keeps the
 * caller's list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect2.CatalogueService.Model
{
    public class ForecastModelsModel
    {
        public event EventHandler ModelChanged;

        private void NotifyModelChanged()
        {
            ModelChanged?.Invoke(this, new EventArgs());
        }

        private List<ForecastModel> _forecastModels = new List<ForecastModel>();
        public ForecastModelsModel(List<ForecastModel> forecastModels)
        {
            foreach (ForecastModel m in forecastModels)
            {
                _forecastModels.Add(m);
            }
        }

        public void Refresh(List<ForecastModel> forecastModels)
        {
            _forecastModels = forecastModels;
            NotifyModelChanged();
        }

        public void Clear()
        {
            _forecastModels?.Clear();
            NotifyModelChanged();
        }

        /// <summary>
        /// The name must match exactly through Equals. No match throws ArgumentException, and more
        /// than one match makes SingleOrDefault throw InvalidOperationException.
        /// </summary>
        public ForecastModel FindByName(string name )
        {
            ForecastModel fm = _forecastModels.SingleOrDefault(m => m.Name.Equals(name));
            if (fm != null)
            {
                return fm;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns null when no model has the id; duplicate ids make SingleOrDefault throw.
        /// </summary>
        public ForecastModel FindById(long id)
        {
            ForecastModel fm = _forecastModels.SingleOrDefault(m => m.Id.Equals(id));
            return fm;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller reach the model.
        /// </summary>
        public List<ForecastModel> GetAll()
        {
            return _forecastModels;
        }
    }
}
