/*
 * Multi-value WPF converter that joins five schedule parts, given in the order year, week, day,
 * month, minute, into one space-separated string after a leading star. It also splits such a
 * string back into those five parts. The string order is month, day, week, minute, year, and any
 * other count of values gives null.
 */
using System.Globalization;
using System.Windows.Data;

namespace Dalveno.EcoConnect3.ECModReportManager.Converter
{
    public class CronStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values is not { Length: 5 })
            {
                return null;
            }

            var year = values[0];
            var week = values[1];
            var day = values[2];
            var month = values[3];
            var minute = values[4];
            
            return $"* {month} {day} {week} {minute} {year}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value is not string cron)
            {
                return null;
            }

            var results = new object[5];
            var cronValues = cron.Split([" "], StringSplitOptions.RemoveEmptyEntries);
            // Needs exactly six tokens, the star plus five parts; for "* m d w n y" the results
            // are y, w, d, m, n for year, week, day, month and minute.
            if (cronValues.Length != results.Length + 1)
            {
                return null;
            }

            results[0] = cronValues[5]; //year
            results[1] = cronValues[3]; //week
            results[2] = cronValues[2]; //day
            results[3] = cronValues[1]; //month
            results[4] = cronValues[4]; //minute
            return results;
        }
    }
}
