/*
 * Returns true only when value and parameter are both strings and equal case-sensitively; anything
 * else, null included, gives false. ConvertBack never updates the source.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dalveno.EcoConnectDesktop.Workspace.Converter
{
    class IsWorkspaceActiveConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is not string inName || parameter is not string paramName) return false;
            if (inName.Equals(paramName)) return true;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
