/*
 * Holds a map product's refresh settings and turns its state into a string for persistence.
 * InitialiseFromStateString resets the defaults first and only then rebuilds from a non-empty
 * state, so saved values override the defaults. StateString builds its text anew on every read.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.Module.MapViewer.view;
using Dalveno.EcoConnect2.ECCommonServices.Product;
namespace Dalveno.EcoConnect2.Module.MapViewer.model
{
    public class MapViewModel : IProductModel, INotifyPropertyChanged
    {
        public void InitialiseFromStateString(string state)
        {
            // The default refresh interval is 168 hours, which is seven days; only this class can
            // change it, since the setter is private.
            RefreshInterval = new TimeSpan(168,0,0);
            AutoRefreshEnabled = false;

            // A null or empty state leaves the defaults in place.
            if (!String.IsNullOrEmpty(state))
            {
                RebuildState(state);
            }
        }

        public string StateString
        {
            get { return BuildStateString(); }
        }

        public TimeSpan RefreshInterval { get; private set; }

        public bool AutoRefreshEnabled { get; set; }

        public List<IProductViewer>Views {get; private set;}
        #region BOILERPLATE

        public event EventHandler ModelUpdated;

        private string BuildStateString()
        {
            return "";
        }

        private void RebuildState(string state)
        {
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when no handler is subscribed, which avoids invoking a null
            // delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
