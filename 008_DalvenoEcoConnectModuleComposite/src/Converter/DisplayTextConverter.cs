/*
 * WPF converter that shows only the text part of a "text#level" cell string, as written by
 * DisplayCell.ToString, keeping everything before the first '#'; null stays null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Converter
{
    public class DisplayTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : System.Convert.ToString(value).Split('#').First();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
