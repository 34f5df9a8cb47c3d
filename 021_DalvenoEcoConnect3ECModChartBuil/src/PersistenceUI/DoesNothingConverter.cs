/*
 * Value converter that returns the value unchanged in both directions and ignores target type,
 * parameter and culture, so the binding receives the source object as it is.
 */
using System.Windows.Markup;

namespace Dalveno.EcoConnect3.ECModChartBuilder.PersistenceUI
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal class DoesNothingConverter : IValueConverter
    {
        public string AltLabel { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) { return value; }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return value; }
    }
}
