/*
 * Maps a bound string to Visibility: null or empty collapses the element so it takes no layout
 * space, and any other text shows it. The bound value must be a string or null. The conversion is
 * one-way only.
 */
namespace Welbedor.CommonControls
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	public class VisibleIfStringHasValueConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var s = (string)value;

			if (string.IsNullOrEmpty(s))
			{
				return Visibility.Collapsed;
			}

			return Visibility.Visible;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
