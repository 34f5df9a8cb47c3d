/*
 * Maps a bound boolean to an opacity: true gives full opacity 1, and false gives OpacityOnFalse,
 * which is 0.2 unless XAML sets it. Converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace DALVENO.EcoConnect2.Module.Image.converter
{
    public class BooleanOpacityConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            // Convert.ToBoolean treats null as false, and throws for strings other than "True" or
            // "False".
            return System.Convert.ToBoolean(value)
                ? (double)1
                : this.OpacityOnFalse;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

        public double OpacityOnFalse { get; set; } = 0.2;
    }
}
