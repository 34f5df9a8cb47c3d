/*
 * Turns the same "text#level" cell string into a background brush. It reads the level after the
 * last '#' and maps it to a fixed ARGB colour. Levels 1 and 2 share one colour, and level 0 or any
 * unrecognised level falls to the default, which has alpha 00 and so is transparent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Dalveno.EcoConnect.EcoConnectFoundation;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Converter
{
    /// <summary>
    ///     视觉化风险指标转颜色
    /// </summary>
    public class RiskIndexToBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Last is used so that a '#' inside the display text cannot shift the level; a null
            // value becomes an empty string and ends in the default case.
            var riskLevel = System.Convert.ToString(value).Split('#').Last();
            var result = "";
            switch (riskLevel)
            {
                case "-1":
                    result = "#FFC6CAEA";
                    break;
                case "1":
                    result = "#FFFFD744";
                    break;
                case "2":
                    result = "#FFFFD744";
                    break;
                case "3":
                    result = "#FFEB5F58";
                    break;
                case "4":
                    result = " #FFD0CECE";
                    break;
                default:
                    result = "#00FFFFFF";
                    break;
            }

            return new SolidColorBrush(Extensions.ConvertToColor(result));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
