/*
 * Finds a named descendant of a given type in the visual tree.
 */
using System.Windows;
using System.Windows.Media;

namespace Dalveno.EcoConnect.EcoConnectFoundation
{
    /// <summary>
    /// Searches the visual tree depth first and returns the first element of type T with the given
    /// Name. A match anywhere under child 0 wins over child 1 itself. Returns null when nothing
    /// matches or the parent is null.
    /// </summary>
    public static class VisualElementHelper
    {
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
                return null;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // A null or empty name accepts any T. An element that is not a FrameworkElement
                // never matches a given name.
                if (child is T found && (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName))
                    return found;

                var descendant = FindChild<T>(child, childName);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }
    }
}
