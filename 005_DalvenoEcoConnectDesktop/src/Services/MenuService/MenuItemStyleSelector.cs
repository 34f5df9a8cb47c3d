/*
 * Chooses the style for each menu entry: separators get the resource "menuSeparatorStyle", other
 * MenuItemViewModel entries "menuCommandItemStyle".
 */
using Dalveno.EcoConnect2.ECCommonServices.MenuService;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Services.MenuService
{
    public class MenuItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var menuItem = item as MenuItemViewModel;

            // Other items, or containers that are not framework elements, fall back to the base
            // selector.
            if (menuItem == null || !(container is FrameworkElement))
            {
                return base.SelectStyle(item, container);
            }

            var frameworkElement = container as FrameworkElement;
            Style resourceStyle = null;

            if (menuItem.IsSeparator)
            {
                // FindResource searches from the container upward and throws when the key is
                // missing.
                resourceStyle = (Style)frameworkElement.FindResource("menuSeparatorStyle");
            }
            else
            {
                resourceStyle = (Style)frameworkElement.FindResource("menuCommandItemStyle");
            }

            return resourceStyle;
        }
    }
}
