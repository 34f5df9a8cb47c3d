/*
 * A one-way WPF binding converter that substitutes DefaultString for a null or empty bound string.
 */
using System;
using System.Windows.Data;

namespace CommonElements.Converters
{
	public class DefaultForEmptyOrNullStringConverter : IValueConverter
	{
		public string DefaultString { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A bound value that is not a string makes this cast throw.
			string ret = (string) value;
			if (string.IsNullOrEmpty(ret))
				return this.DefaultString;

			return ret;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
