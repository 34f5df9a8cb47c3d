/*
 * A WPF binding converter that shows an element when the bound boolean equals VisibleValue and
 * collapses it otherwise; converting back gives VisibleValue for Visible and its negation for
 * Hidden or Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CommonElements.Converters
{
	public class BoolToVisibilityConverter : IValueConverter
	{
		public bool VisibleValue { get; set; } = true;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((bool) value == this.VisibleValue)
				return Visibility.Visible;

			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((Visibility)value == Visibility.Visible)
				return this.VisibleValue;
			else
				return !this.VisibleValue;
		}
	}
}
