/*
 * Indexes locations by Id for lookup and raises ModelChanged when Refresh or Clear changes them.
 */
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalveno.EcoConnect2.CatalogueService.Model
{
    public class LocationsModel
    {
        private Dictionary<long, Location> _locations = new Dictionary<long, Location>();

        /// <summary>
        /// A duplicate Id throws ArgumentException here, just as it does in Refresh through
        /// ToDictionary.
        /// </summary>
        public LocationsModel(List<Location> locations)
        {
            foreach (Location l in locations)
            {
                _locations.Add(l.Id, l);
            }
        }

        public void Clear()
        {
            _locations?.Clear();
            NotifyModelChanged();
        }

        public void Refresh(List<Location> locations)
        {
            _locations =
                locations.ToDictionary<Location, long, Location>(k => k.Id, v => v);
            NotifyModelChanged();
        }

        public event EventHandler ModelChanged;

        private void NotifyModelChanged()
        {
            ModelChanged?.Invoke(this, new EventArgs());
        }

        public Location GetById(long locationId)
        {
            // Ids of zero or below return null without a lookup, as does any unknown id, so
            // callers get null rather than an exception.
            return locationId <= 0L ? null : _locations.Keys.Contains(locationId) ? _locations[locationId] : null;
        }

        public List<Location> GetAll()
        {
            // Returns a new list on each call, so callers can change it without affecting the
            // model.
            return _locations.Values.ToList();
        }
    }
}
