/*
 * WPF value converters for bindings. One negates a boolean in both directions. The other shows a
 * product summary's external product id, or a configurable fallback label when the value is not a
 * summary.
 */
using System;
using System.Windows.Data;
using Dalveno.EcoConnect2.ECCommonProduct;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    public class InvertBooleanConverter : IValueConverter
    {
        public string AltLabel { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null maps to false in both directions rather than to its negation, and a value that
            // is not a bool throws on the cast.
            if (value == null)
                return false;
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return false;
            return !((bool)value);
        }
    }

    public class ProdSummaryNameOrAltLabelConverter : IValueConverter
    {
        public string AltLabel { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a ProductSummary, including null, displays AltLabel instead.
            if (!(value is ProductSummary ps))
                return AltLabel;

            return ps.ExternalProductId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because converting back throws.
            throw new NotImplementedException();
        }
    }
}
