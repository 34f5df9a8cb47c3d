/*
 * Holds the state of a data source selection dialog. It keeps the chosen ProductSummary and three
 * flags for showing forecasts, observations and observed constants. Three matching flags control
 * whether each of those choices can be used in the UI. Every flag starts true and raises a change
 * notice when set. The cancel and complete commands do nothing but raise OnCancelSelection or
 * OnSelectionComplete, so subscribers decide what follows and read the selection from this object.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using GalaSoft.MvvmLight.Command;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using System;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class SelectDataSourceViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Null until the dialog sets it; nothing here checks it before completion is signalled.
        /// </summary>
        private ProductSummary _selectedProductSummary;

        /// <summary>
        /// With every filter and its UI toggle starting true, all three data kinds are shown and
        /// switchable until a caller changes them.
        /// </summary>
        private bool _showForecasts = true;
        private bool _showObservations = true;
        private bool _showObservedConstants = true;

        private bool _enableShowForecastsUi = true;
        private bool _enableShowObservationsUi = true;
        private bool _enableShowObservedConstantsUi = true;

        public SelectDataSourceViewModel()
        {
            CancelSelectionCommand = new RelayCommand(OnCancelSelectionCommand);
            // CanClickSelectComplete always returns true, so the complete command is enabled even
            // before any product has been chosen.
            SelectionCompleteCommand = new RelayCommand(OnSelectionCompleteCommand, CanClickSelectComplete);
            // ShowFilter is an auto-property with no notice of its own, so one is raised by hand
            // here; later assignments to it notify no bindings.
            ShowFilter = true;
            OnPropertyChanged("ShowFilter");
        }

        public bool ShowFilter { get; set; }

        /// <summary>
        /// If true show forecasts to allow them to be selected
        /// </summary>
        public bool ShowForecasts
        {
            get { return _showForecasts; }
            set
            {
                _showForecasts = value;
                OnPropertyChanged("ShowForecasts");
            }
        }

        /// <summary>
        /// If true, show observations to allow them to be selected
        /// </summary>
        public bool ShowObservations
        {
            get { return _showObservations; }
            set
            {
                _showObservations = value;
                OnPropertyChanged("ShowObservations");
            }
        }

        public bool ShowObservedConstants
        {
            get { return _showObservedConstants; }
            set
            {
                _showObservedConstants = value;
                OnPropertyChanged("ShowObservedConstants");
            }
        }

        /// <summary>
        /// If true, enable (unhide and undisable) the ShowForecastsUI thus allowing forecasts 
        /// to be shown
        /// </summary>
        public bool EnableShowForecastsUI
        {
            get { return _enableShowForecastsUi; }
            set
            {
                _enableShowForecastsUi = value;
                OnPropertyChanged("EnableShowForecastsUI");
            }
        }

        public bool EnableShowObservationsUI
        {
            get { return  _enableShowObservationsUi; }
            set
            {
                _enableShowObservationsUi = value;
                OnPropertyChanged("EnableShowObservationsUI");
            }

        }

        public bool EnableShowObservedConstantsUI
        {
            get { return _enableShowObservedConstantsUi; }
            set
            {
                _enableShowObservedConstantsUi = value;
                OnPropertyChanged("EnableShowObservedConstantsUI");
            }
        }

        /// <summary>
        /// Current selected product as defined on the dialog.
        /// </summary>
        public ProductSummary SelectedProductSummary
        {
            get { return _selectedProductSummary; }
            set
            {
                // There is no comparison with the old value, so every assignment raises a notice,
                // even when the same summary is set again.
                _selectedProductSummary = value;
                OnPropertyChanged("SelectedProductSummary");
            }
        }

        public RelayCommand CancelSelectionCommand { get; set; }
        private void OnCancelSelectionCommand()
        {
            // Only raises the event; with no subscribers a cancel click has no effect.
            NotifyOnCancelSelection();
        }

        public event EventHandler OnCancelSelection;
        private void NotifyOnCancelSelection()
        {
            // The sender is this view model and the args are empty, so handlers must read any
            // state they need from the sender.
            OnCancelSelection?.Invoke(this, new EventArgs());
        }

        public RelayCommand SelectionCompleteCommand { get; set; }
        private void OnSelectionCompleteCommand()
        {
            // Raised only through SelectionCompleteCommand, which is never disabled.
            NotifyOnSelectionComplete();
        }

        public event EventHandler OnSelectionComplete;
        private void NotifyOnSelectionComplete()
        {
            OnSelectionComplete?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns true unconditionally, so the can-execute check never blocks completion.
        /// </summary>
        private bool CanClickSelectComplete()
        {
            return true;
        }


    }
}
