/*
 * Turns a button click into a bubbling ToggleSelector routed event. An ancestor element can then
 * open or close its selector without holding a reference to this toolbar.
 */
using System.Windows;

namespace DALVENO.EcoConnect2.Module.Image.component
{
    public partial class SelectorOpenerToolbar
    {
        /// <summary>
        /// Registered once for the type; Bubble routing carries the event from this toolbar up
        /// through its ancestors.
        /// </summary>
        public static readonly RoutedEvent ToggleSelectorEvent = EventManager.RegisterRoutedEvent("ToggleSelector", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SelectorOpenerToolbar));

        public event RoutedEventHandler ToggleSelector
        {
            add { AddHandler(ToggleSelectorEvent, value); }
            remove { RemoveHandler(ToggleSelectorEvent, value); }
        }

        public SelectorOpenerToolbar()
        {
            InitializeComponent();
        }

        private void OnClickBtn(object sender, RoutedEventArgs e)
        {
            RaiseToggleSelectorEvent();
        }

        void RaiseToggleSelectorEvent()
        {
            var newEventArgs = new RoutedEventArgs(ToggleSelectorEvent);
            // RaiseEvent calls the handlers on this element first and then those on each ancestor
            // in turn, until one marks the event handled.
            RaiseEvent(newEventArgs); 
        }

    }
}
