/*
 * Turns a button click into a bubbling ToggleThumb routed event. An ancestor can then show or hide
 * a thumbnail without holding a reference to this toolbar.
 */
using System.Windows;

namespace DALVENO.EcoConnect2.Module.Image.component
{
    public partial class ThumbOpenerToolbar
    {
        /// <summary>
        /// Registered once for the type with Bubble routing, so the event travels from the toolbar
        /// up its ancestors.
        /// </summary>
        public static readonly RoutedEvent ToggleThumbEvent = EventManager.RegisterRoutedEvent("ToggleThumb", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ThumbOpenerToolbar));

        public event RoutedEventHandler ToggleThumb
        {
            add { AddHandler(ToggleThumbEvent, value); }
            remove { RemoveHandler(ToggleThumbEvent, value); }
        }

        public ThumbOpenerToolbar()
        {
            InitializeComponent();
        }

        private void OnClickBtn(object sender, RoutedEventArgs e)
        {
            RaiseToggleThumbEvent();
        }

        void RaiseToggleThumbEvent()
        {
            var newEventArgs = new RoutedEventArgs(ToggleThumbEvent);
            // Handlers on ancestors run after those on this element, unless one marks the event
            // handled.
            RaiseEvent(newEventArgs); 
        }

    }
}
