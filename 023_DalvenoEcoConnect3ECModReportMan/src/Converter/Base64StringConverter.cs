/*
 * WPF value converter that shows a Base64 binding value as UTF-8 text and encodes edited text back
 * to Base64, both through ConverterHelper.
 */
using System.Globalization;
using System.Windows.Data;

namespace Dalveno.EcoConnect3.ECModReportManager.Converter;

public class Base64StringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return ConverterHelper.ConvertBase64StringToString(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return ConverterHelper.ConvertStringToBaseString(value);
    }
}
