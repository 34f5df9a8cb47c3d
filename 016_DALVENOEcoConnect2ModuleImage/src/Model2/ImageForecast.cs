/*
 * Keeps a forecast's id, analysis time, data period and image series, and each setter raises
 * PropertyChanged with the property's name after storing the value. FormattedAnalysisDateTime is
 * not stored: every read passes the raw analysis time through a converter.
 */
using CommonElements.Converters;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public class ImageForecast : INotifyPropertyChanged
    {
        private long _forecastID;
        public long ForecastId { 
            get => _forecastID; 
            set { _forecastID = value; OnPropertyChanged("ForecastId"); } 
        }

        private DateTime _analysisTime;
        public DateTime AnalysisTime { 
            get => _analysisTime;
            set { _analysisTime = value; OnPropertyChanged("AnalysisTime"); } 
        }

        private DateTime _dataStart;
        public DateTime DataStart { 
            get => _dataStart;
            set { _dataStart = value; OnPropertyChanged("DataStart"); } 
        }

        private DateTime _dataEnd;
        public DateTime DataEnd { 
            get => _dataEnd;
            set { _dataEnd = value; OnPropertyChanged("DataEnd"); } 
        }

        /// <summary>
        /// Starts as an empty collection, so SeriesImages is not null unless a caller assigns null.
        /// Assigning a new collection raises a change for SeriesImages, but adding items notifies
        /// only through the collection itself.
        /// </summary>
        private ObservableCollection<ImageItemModel> _seriesImages = new ObservableCollection<ImageItemModel>();
        public ObservableCollection<ImageItemModel> SeriesImages { 
            get => _seriesImages; 
            set { _seriesImages = value; OnPropertyChanged("SeriesImages"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first lets the null check and the call use the same
            // handler list.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string FormattedAnalysisDateTime
        {
            get
            {
                // Builds a new converter on every read and passes null for parameter and culture.
                // The as cast returns null if Convert gives back anything other than a string.
                var s = new UTCDateTimeToLocalStringConverter().Convert(_analysisTime, typeof(string), null, null) as string;
                return s;
            }
        }
    }
}
