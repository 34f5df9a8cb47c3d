/*
 * WPF helpers: colours kept as "#AARRGGBB" text in serialised definitions, and finding an ancestor
 * of a given type in the visual tree.
 */
using System.Windows;
using System.Windows.Media;

namespace Dalveno.EcoConnect.EcoConnectFoundation
{
    public static class Extensions
    {
        public static Color ConvertToColor(this string color)
        {
            if (string.IsNullOrWhiteSpace(color))
                return Colors.Transparent;
            return (Color)ColorConverter.ConvertFromString(color.Trim());
        }

        public static string ConvertToString(this Color color)
        {
            return color.ToString();
        }

        /// <summary>
        /// The level-th ancestor of type T above child (1 = the nearest), or null.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child, int level = 1) where T : DependencyObject
        {
            var current = child;
            while (current != null)
            {
                current = VisualTreeHelper.GetParent(current);
                if (current is T parent && --level == 0)
                    return parent;
            }
            return null;
        }
    }
}
