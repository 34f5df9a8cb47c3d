/*
 * Extends the product summary for forecast products with the latest analysis time, the latest
 * forecast start and the forecast model. Setting any of them raises a change notification.
 */
using System;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    public class ForecastProductSummary : ProductSummary
    {
        private DateTime? _lastAnalysis;

        private DateTime? _latestForecastStart;

        /// <summary>
        /// The model id and the ForecastModel object are held separately, and setting one leaves
        /// the other unchanged, so both must be set to keep them consistent.
        /// </summary>
        private long _forecastModelId;

        [System.Xml.Serialization.XmlIgnore]
        private ForecastModel _forecastModel;

        public DateTime? LastAnalysis
        {
            get { return _lastAnalysis; }
            set
            {
                _lastAnalysis = value;
                OnPropertyChanged("LastAnalysis");
            }
        }

        public DateTime? LatestForecastStart
        {
            get { return _latestForecastStart; }
            set
            {
                _latestForecastStart = value;
                OnPropertyChanged("LatestForecastStart");
            }
        }

        public ForecastModel ForecastModel
        {
            get { return _forecastModel; }
            set
            {
                _forecastModel = value;
                OnPropertyChanged("ForecastModel");
            }
        }

        public long ForecastModelId
        {
            get { return _forecastModelId; }
            set
            {
                _forecastModelId = value;
                OnPropertyChanged("ForecastModelId");
            }
        }
    }
}
