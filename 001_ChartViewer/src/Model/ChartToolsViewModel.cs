/*
 * Holds the chart tool switches as bindable properties that raise PropertyChanged on each
 * assignment. The switches are value tooltips, the all-values tooltip, show-all-series and the
 * default now marker. ShowAllDataSeries and EnableDefaultNowMarker also raise a dedicated event,
 * so listeners can react to them without filtering PropertyChanged by name. Clone copies all four
 * values into a fresh instance.
 */
using System;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace ChartViewer.Model
{
    public class ChartToolsViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Starts false, while the other three switches start true.
        /// </summary>
        private bool _showAllDataSeries;

        private bool _enableValuesTooltip = true;
        private bool _enableAllValuesTooltip = true;

        public bool EnableValuesTooltip
        {
            get { return _enableValuesTooltip; }
            set
            {
                _enableValuesTooltip = value;
                OnPropertyChanged(nameof(EnableValuesTooltip));
            }
        }

        public bool EnableAllValuesTooltip
        {
            get { return _enableAllValuesTooltip; }
            set
            {
                _enableAllValuesTooltip = value;
                OnPropertyChanged(nameof(EnableAllValuesTooltip));
            }
        }

        public bool ShowAllDataSeries
        {
            get { return _showAllDataSeries; }
            // There is no equality check, so assigning the same value still raises
            // ShowAllDataSeriesChanged and then PropertyChanged, in that order.
            set
            {
                _showAllDataSeries = value;
                OnShowAllDataSeriesChanged();
                OnPropertyChanged(nameof(ShowAllDataSeries));
            }
        }

        private bool _enableDefaultNowMarker = true;

        public bool EnableDefaultNowMarker
        {
            get { return _enableDefaultNowMarker; }
            set
            {
                _enableDefaultNowMarker = value;
                OnEnableDefaultNowMarkerChanged();
                OnPropertyChanged(nameof(EnableDefaultNowMarker));
            }
        }

        /// <summary>
        /// The setters fire their events on the new object, but nothing has subscribed to it yet,
        /// so the copy is made silently and handlers attached to this instance are not carried
        /// over.
        /// </summary>
        public ChartToolsViewModel Clone()
        {
            return new ChartToolsViewModel()
            {
                EnableValuesTooltip = EnableValuesTooltip,
                EnableAllValuesTooltip = EnableAllValuesTooltip,
                ShowAllDataSeries = ShowAllDataSeries,
                EnableDefaultNowMarker = EnableDefaultNowMarker
            };
        }

        /// <summary>
        /// Both events carry empty EventArgs, so handlers must read the new value from the sender's
        /// property.
        /// </summary>
        public event EventHandler ShowAllDataSeriesChanged;
        public event EventHandler EnableDefaultNowMarkerChanged;

        protected virtual void OnShowAllDataSeriesChanged()
        {
            ShowAllDataSeriesChanged?.Invoke(this, new EventArgs());
        }

        protected virtual void OnEnableDefaultNowMarkerChanged()
        {
            EnableDefaultNowMarkerChanged?.Invoke(this, new EventArgs());
        }
    }
}
