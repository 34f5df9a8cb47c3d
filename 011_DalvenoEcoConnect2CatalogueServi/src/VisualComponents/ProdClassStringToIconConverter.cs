/*
 * A one-way WPF value converter that maps a product-class name to a pack URI string for that
 * class's list icon, an image in the Images folder of the Dalveno.EcoConnect2.CatalogueService
 * assembly. It switches on the same class names as the description converter, plus
 * ForecastCompositeValueTable, for which the description converter returns "". An unknown or null
 * name gives an empty string, and ConvertBack always throws.
 */
using System;
using System.Windows.Data;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;
using Dalveno.EcoConnect2.CatalogueService.Model;

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    public class ProdClassStringToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,        object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value matches no case and returns ""; a non-string value throws
            // InvalidCastException at this cast.
            string pSClass = (string)value;
            string response = "";
            switch (pSClass)
            {
                case ("ArealForecastImageStream"):
                    response = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/ListFCImageIcon.png";
                    break;
                case ("ArealObservationImageStream"):
                    response = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/ListObsImgIcon.png";
                    break;
                case ("TemporalForecastStream"):
                    response = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/ListFCDataIcon.png";
                    break;
                case ("TemporalObservationDataStream"):
                    response = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/ListObsDataIcon.png";
                    break;
                case ("CompositeValueProduct"):
                    response = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/ListCompIcon.png";
                    break;
                case ("Map"):
                    response = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/ListMapIcon.png";
                    break;
                case ("GroupedSummaryDataSet"):
                case ("SummaryDataTable"):
                    response = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/GroupedSummary.png";
                    break;
                case ("ForecastSummaryDataTable"):
                // Three forecast table classes share the forecast grouped-summary icon.
                case ("ForecastCompositeValueTable"):
                case ("ForecastSummaryTableSet"):
                    response = "pack://application:,,,/Dalveno.EcoConnect2.CatalogueService;component/Images/FcGroupedSummary.png";
                    break;
            }
            return response;
        }
        /// <summary>
        /// Only string-to-URI conversion is supported; any write-back throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType,        object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
