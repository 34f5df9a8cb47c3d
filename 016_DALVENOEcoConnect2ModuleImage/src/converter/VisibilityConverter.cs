/*
 * Turns a bound boolean into a Visibility. A non-null parameter names the value that counts as
 * visible, and CollapseOnFalse chooses Collapsed instead of Hidden for everything else.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DALVENO.EcoConnect2.Module.Image.converter
{
    public class VisibilityConverter : IValueConverter
    {
        public bool CollapseOnFalse { get; set; }
        #region IValueConverter Members
        public object Convert(object value, Type targetType,object parameter, System.Globalization.CultureInfo culture)
        {
            var isVisible = System.Convert.ToBoolean(value);
            if (parameter != null)
            {
                var parm = System.Convert.ToBoolean(parameter);
                // For example, a value of false with the parameter "False" compares equal, so the
                // element is Visible; a value of true with the same parameter gives Hidden or
                // Collapsed.
                isVisible = isVisible == parm;
            }

           
            return isVisible
                ? Visibility.Visible
                : CollapseOnFalse ? Visibility.Collapsed : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
