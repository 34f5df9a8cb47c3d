/*
 * Picks a pane style per item: dockable ManagedContentModel items get AnchorableStyle, other
 * models get DocStyle, and items of any other type fall back to the base selector.
 */
using Dalveno.EcoConnectDesktop.Workspace.Model;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Workspace.Converter
{
    public class PanesStyleSelector : StyleSelector
    {
        public Style DocStyle { get; set; }
        public Style AnchorableStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ManagedContentModel content)
            {
                
                return content.IsDockable ? AnchorableStyle : DocStyle;
            }

            return base.SelectStyle(item, container);
        }
    }
}
