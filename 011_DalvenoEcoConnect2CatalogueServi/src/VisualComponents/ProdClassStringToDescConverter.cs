/*
 * A one-way WPF value converter that maps a product-class name to a short English description for
 * display. Names it does not recognise, and null, give an empty string. ConvertBack always throws.
 */
using System;
using System.Windows.Data;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;
using Dalveno.EcoConnect2.CatalogueService.Model;

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    public class ProdClassStringToDescConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,        object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value passes the cast and matches no case, so it ends as "". A non-string
            // value throws InvalidCastException here.
            string pSClass = (string)value;
            string response = "";
            switch (pSClass)
            {
                case ("ArealForecastImageStream"):
                    response = "A series of forecasts as images.";
                    break;
                case ("ArealObservationImageStream"):
                    response = "A series of observed images.";
                    break;
                case ("TemporalForecastStream"):
                    response = "A series of numeric data forecasts.";
                    break;
                case ("TemporalObservationDataStream"):
                    response = "A series of observed data measurements.";
                    break;
                case ("CompositeValueProduct"):
                    response = "A combination of forecast and/or observed data.";
                    break;
                case ("Map"):
                    response = "Information presented on a map.";
                    break;
                // Both summary class names share one description; the two forecast summary names
                // below do the same.
                case ("GroupedSummaryDataSet"):
                case ("SummaryDataTable"):
                    response = "A snapshot of observed regional FWSYS data.";
                    break;
                case ("ForecastSummaryDataTable"):
                case ("ForecastSummaryTableSet"):
                    response = "A snapshot of forecast regional FWSYS data.";
                    break;
            }
            return response;
        }
        /// <summary>
        /// A binding that tries to write a value back through this converter gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType,        object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
