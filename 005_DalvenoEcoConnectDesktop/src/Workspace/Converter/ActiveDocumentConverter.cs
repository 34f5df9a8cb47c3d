/*
 * Passes ManagedContentModel values through unchanged in both directions; any other value returns
 * Binding.DoNothing, so the binding leaves its target or source as it was.
 */
using Dalveno.EcoConnectDesktop.Workspace.Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dalveno.EcoConnectDesktop.Workspace.Converter
{
    internal class ActiveDocumentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ManagedContentModel ? value : Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ManagedContentModel ? value : Binding.DoNothing;
        }
    }
}
