/*
 * AvalonDock calls these hooks before inserting tool panels and documents; returning false keeps
 * its default placement, and returning true means the hook placed the item itself. A dockable
 * ManagedContentModel still flagged as new is wrapped with the old root into a fresh root panel on
 * its requested side, then unflagged so this runs once.
 */
using System.Windows;
using System.Windows.Controls;
using AvalonDock.Layout;
using Dalveno.EcoConnectDesktop.Workspace.Model;

namespace Dalveno.EcoConnectDesktop.Workspace
{
    class LayoutInitializer : ILayoutUpdateStrategy
    {
        public bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer)
        {
            // Content of any other type, including null, gets the default placement.
            var content = anchorableToShow.Content as ManagedContentModel;
            if (content == null)
            {
                return false;
            }

            if (!content.IsDockable)
            {
                return false;
            }

            var dockSize = content.InitialDockSize;
            var dockSide = content.InitialDock;

            
            // Only apply initial dock configuration when this is the first time the module is being loaded
            if(!content.IsNewCreation)
            {
                return false;
            }

            var retVal = TryDockAnchorable(layout, anchorableToShow, dockSide, dockSize);

            // Cleared after docking, so later calls for the same model return false at the
            // IsNewCreation check.
            content.IsNewCreation = false;
            
            return retVal;
        }

        private bool TryDockAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, AnchorSide dockSide, double dockSize)
        {
            // Left and Right need a horizontal split sized by width, and Top and Bottom a vertical
            // split sized by height; e.g. Bottom with 200 gives the old root above a pane 200
            // pixels high.
            var orientation = Orientation.Horizontal;
            var anchorablePane = new LayoutAnchorablePane();
            if(dockSide == AnchorSide.Top || dockSide == AnchorSide.Bottom) 
            {
                orientation = Orientation.Vertical;
                anchorablePane.DockHeight = new GridLength(dockSize, GridUnitType.Pixel);
            }
            else 
            {
                anchorablePane.DockWidth = new GridLength(dockSize, GridUnitType.Pixel);
            }

            
            LayoutPanel newParent = new LayoutPanel();
            newParent.Orientation = orientation;    
            // The old root is re-added under the new one, so earlier arrangements survive, nested
            // one level deeper on each call.
            var oldParent = layout.RootPanel;
            layout.RootPanel = newParent;

            anchorablePane.Children.Add(anchorableToShow);
            if (dockSide == AnchorSide.Top || dockSide == AnchorSide.Left)
            {
                newParent.Children.Add(anchorablePane);
                // A null root means an empty layout, where the pane is the only child.
                if (oldParent != null)
                {
                    newParent.Children.Add(oldParent);
                }
            }
            else
            {
                if (oldParent != null)
                {
                    newParent.Children.Add(oldParent);
                }
                newParent.Children.Add(anchorablePane);
            }

            return true;
        }

        public void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown)
        {

        }

        public bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer)
        {
            // Documents always take the default placement.
            return false;
        }

        public void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown)
        {
        }
    }
}
