/*
 * Panel whose close button raises a bubbling close event and then detaches the panel from its
 * parent if that parent is a Grid. In any other parent it stays attached.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECCatalogueViewer.GisBrowser
{
    /// <summary>
    /// Interaction logic for MapUIContainer.xaml
    /// </summary>
    public partial class MapUIContainer : UserControl
    {
        public MapUIContainer()
        {
            InitializeComponent();
        }
       
        private void ClickClose(object sender, RoutedEventArgs e)
        {
            // Raised before removal, so the event still bubbles up to the panel's current
            // ancestors.
            RaiseCloseContainerEvent();

            if (this.Parent is Grid g)
            {
                g.Children.Remove(this);
            }
        }


        public event RoutedEventHandler CloseContainer
        {
            add { base.AddHandler(CloseContainerEvent, value); }
            remove { base.RemoveHandler(CloseContainerEvent, value); }
        }

        /// <summary>
        /// Registered once for the type under the CLR event's name, and the event wrapper adds and
        /// removes handlers against this identifier.
        /// </summary>
        public static readonly RoutedEvent CloseContainerEvent = EventManager.RegisterRoutedEvent(
            nameof(CloseContainer), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MapUIContainer));

        internal void RaiseCloseContainerEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(MapUIContainer.CloseContainerEvent);
            RaiseEvent(newEventArgs);
        }

       
    }

   
}
