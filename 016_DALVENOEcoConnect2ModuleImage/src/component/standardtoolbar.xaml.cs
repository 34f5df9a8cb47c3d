/*
 * Turns the clicks on four zoom buttons into four bubbling routed events: fit, full, in and out.
 * Each button handler calls a private raiser, which creates fresh RoutedEventArgs for its event
 * and raises it from this control. An ancestor that subscribes to the events carries out the zoom,
 * so the toolbar holds no zoom state and needs no reference to any viewer.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALVENO.EcoConnect2.Module.Image.component
{
    /// <summary>
    /// Interaction logic for StandardToolbar.xaml
    /// </summary>
    public partial class StandardToolbar : UserControl
    {
        #region Events
        /// <summary>
        /// Each event is registered once as a static field with Bubble routing, so a handler on any
        /// ancestor receives it.
        /// </summary>
        public static readonly RoutedEvent ZoomFitEvent = EventManager.RegisterRoutedEvent("ZoomFit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StandardToolbar));
        public static readonly RoutedEvent ZoomFullEvent = EventManager.RegisterRoutedEvent("ZoomFull", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StandardToolbar));
        public static readonly RoutedEvent ZoomInEvent = EventManager.RegisterRoutedEvent("ZoomIn", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StandardToolbar));
        public static readonly RoutedEvent ZoomOutEvent = EventManager.RegisterRoutedEvent("ZoomOut", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StandardToolbar));

        /// <summary>
        /// The CLR event wrapper stores its handlers in the routed-event system rather than in a
        /// delegate field, which makes it usable from XAML and by ancestors.
        /// </summary>
        public event RoutedEventHandler ZoomFit
        {
            add { AddHandler(ZoomFitEvent, value); }
            remove { RemoveHandler(ZoomFitEvent, value); }
        }

        void RaiseZoomFitEvent()
        {
            // New args on each raise, whose RoutedEvent identifies which of the four zoom events
            // this is.
            var newEventArgs = new RoutedEventArgs(ZoomFitEvent);
            RaiseEvent(newEventArgs);
        }

        public event RoutedEventHandler ZoomFull
        {
            add { AddHandler(ZoomFullEvent, value); }
            remove { RemoveHandler(ZoomFullEvent, value); }
        }

        void RaiseZoomFullEvent()
        {
            var newEventArgs = new RoutedEventArgs(ZoomFullEvent);
            RaiseEvent(newEventArgs);
        }

        public event RoutedEventHandler ZoomIn
        {
            add { AddHandler(ZoomInEvent, value); }
            remove { RemoveHandler(ZoomInEvent, value); }
        }

        void RaiseZoomInEvent()
        {
            var newEventArgs = new RoutedEventArgs(ZoomInEvent);
            RaiseEvent(newEventArgs);
        }

        public event RoutedEventHandler ZoomOut
        {
            add { AddHandler(ZoomOutEvent, value); }
            remove { RemoveHandler(ZoomOutEvent, value); }
        }

        void RaiseZoomOutEvent()
        {
            var newEventArgs = new RoutedEventArgs(ZoomOutEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #region Constructor
        public StandardToolbar()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Event Handlers
        /// <summary>
        /// Each private click handler maps one button to its raiser and ignores the click args.
        /// </summary>
        private void OnZoomFit(object sender, RoutedEventArgs e)
        {
            RaiseZoomFitEvent();
        }
        private void OnZoomFull(object sender, RoutedEventArgs e)
        {
            RaiseZoomFullEvent();
        }
        private void OnZoomIn(object sender, RoutedEventArgs e)
        {
            RaiseZoomInEvent();
        }
        private void OnZoomOut(object sender, RoutedEventArgs e)
        {
            RaiseZoomOutEvent();
        }

        #endregion
    }
}
