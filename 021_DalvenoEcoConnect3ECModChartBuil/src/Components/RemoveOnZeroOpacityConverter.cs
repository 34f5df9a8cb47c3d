/*
 * Turns a double into Visibility for one-way bindings: above zero shows the element, otherwise it
 * is collapsed out of layout.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components
{
    public class RemoveOnZeroOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double, because a null or any other type makes this cast
            // throw; NaN falls through to Collapsed.
            if ((double)value > 0)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
