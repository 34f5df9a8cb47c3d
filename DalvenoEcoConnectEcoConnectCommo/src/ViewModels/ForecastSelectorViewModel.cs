/*
 * View model of the forecast selector dialog (ForecastSelector): the caller sets SelectedProductId,
 * LoadForecastsAsync lists the product's forecast runs from the catalogue service (those within
 * DaySpread days of now, newest first), and the user picks one. EnableOkButton is true once a run
 * is selected; SelectedAnalysisTime is that run's analysis time (local, as the product data gives
 * it). A failed lookup leaves the list empty and sets ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels
{
    public class ForecastSelectorViewModel : NotifyPropertyChanged
    {
        private const long DaySpread = 7;

        private List<ForecastDisplaySummary> _availableForecasts = new List<ForecastDisplaySummary>();
        private ForecastDisplaySummary _selectedForecast;
        private bool _isLoading;
        private string _errorMessage;

        public long SelectedProductId { get; set; }

        public List<ForecastDisplaySummary> AvailableForecasts
        {
            get { return _availableForecasts; }
            private set { _availableForecasts = value; OnPropertyChanged(); }
        }

        public ForecastDisplaySummary SelectedForecast
        {
            get { return _selectedForecast; }
            set
            {
                _selectedForecast = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedAnalysisTime));
                OnPropertyChanged(nameof(EnableOkButton));
            }
        }

        public DateTime? SelectedAnalysisTime => SelectedForecast?.AnalysisTime;

        public bool EnableOkButton => SelectedForecast != null;

        public bool IsLoading
        {
            get { return _isLoading; }
            private set { _isLoading = value; OnPropertyChanged(); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { _errorMessage = value; OnPropertyChanged(); }
        }

        public async Task LoadForecastsAsync()
        {
            IsLoading = true;
            ErrorMessage = null;
            SelectedForecast = null;
            try
            {
                var catalogue = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
                var forecasts = await catalogue.GetAvailableForecasts(SelectedProductId, DateTime.UtcNow, DaySpread);
                AvailableForecasts = forecasts
                    .OrderByDescending(f => f.AnalysisTime)
                    .Select(f => new ForecastDisplaySummary
                    {
                        ForecastId = f.ForecastId,
                        AnalysisTime = f.AnalysisTime.ToLocalTime(),
                        DataStartTime = f.ForecastPeriodStartTime.ToLocalTime(),
                        DataEndTime = f.ForecastPeriodEndTime.ToLocalTime()
                    })
                    .ToList();
            }
            catch (Exception e)
            {
                AvailableForecasts = new List<ForecastDisplaySummary>();
                ErrorMessage = "Could not load the available forecasts: " + e.Message;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
