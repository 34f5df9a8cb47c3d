/*
 * Detaches a child element from its parent, whatever kind of container the parent is.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect.EcoConnectFoundation
{
    public static class RemoveChildHelper
    {
        /// <summary>
        /// Does nothing when the parent is none of these kinds, or when a single-child parent holds
        /// a different child.
        /// </summary>
        public static void RemoveChild(DependencyObject parent, UIElement child)
        {
            switch (parent)
            {
                case Panel panel:
                    panel.Children.Remove(child);
                    break;
                // The guard keeps a different child in place; without it that child would be
                // cleared.
                case Decorator decorator when decorator.Child == child:
                    decorator.Child = null;
                    break;
                case ContentPresenter presenter when presenter.Content == child:
                    presenter.Content = null;
                    break;
                case ContentControl control when control.Content == child:
                    control.Content = null;
                    break;
            }
        }
    }
}
