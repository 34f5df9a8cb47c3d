using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dalveno.EcoConnect3.ECModTWShareTools.ViewModel
{
    /// <summary>
    /// Converts whether an object has a value to visibility information.
    /// </summary>
    public class HasValueToVisInvertableConverter : IValueConverter
    {
        private bool _invert = false;
        public bool Invert
        {
            get => _invert;
            set => _invert = value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Check if the value has a value or not
            // and provide the corresponding visibility.
            var hasValue = value != null;
            if (_invert)
            {
                hasValue = !hasValue;
            }

            return hasValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
