/*
 * Drives the home tab of the welcome screen: it refreshes the shared view model whenever it is
 * shown, lets New Workspace climb the visual tree to the enclosing WelcomeUC, and handles the two
 * buttons on each alert item. Both alert handlers take the AlertNewsItem from the clicked button's
 * DataContext and use its alert's EventId. Acknowledging goes through the view model after a
 * confirmation. Detail builds a chart view and swaps it into the nearest ModernFrame, inside a
 * container that remembers what to restore. SetViewModel must be called before acknowledging,
 * since OnAck dereferences the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnectDesktop.ViewModel;
using Dalveno.EcoConnectDesktop.Model.News;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using FirstFloor.ModernUI.Windows.Navigation;
using Dalveno.EcoConnect3.ECModAlertMgr.ViewModel;
using Dalveno.EcoConnect3.ECModAlertMgr.Viewer;

namespace Dalveno.EcoConnectDesktop.Pages.Welcome
{
    public partial class WelcomeHome : UserControl
    {
        /// <summary>
        /// Set by SetViewModel, which WelcomeUC calls with the same instance it uses itself; null
        /// until then.
        /// </summary>
        private WelcomeScreenViewModel _viewModel;

        public WelcomeHome()
        {
            InitializeComponent();
            // Refreshes on every Loaded event; the null-conditional turns a load before
            // SetViewModel into a no-op.
            this.Loaded += (_, __) => _viewModel?.Refresh();

        }

        public void SetViewModel(WelcomeScreenViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        private void ClickNewWorkspace(object sender, RoutedEventArgs e)
        {
            var uc = this.FindParent<WelcomeUC>(this);
            // Id 0 asks WelcomeUC for a new, empty layout; nothing happens if no WelcomeUC
            // encloses this control.
            uc?.OnOpenLayout(0);
        }

        /// <summary>
        /// Recursive upward walk of the visual tree starting at the child's parent, so the child
        /// itself is never returned; returns null once the root is passed without a match.
        /// </summary>
        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = System.Windows.Media.VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;

            if (parentObject is T parent)
                return parent;

            return FindParent<T>(parentObject);
        }
        private void OnAck(object sender, RoutedEventArgs e)
        {
            var result = ModernDialog.ShowMessage("This will acknowledge and cancel the alert.  Are you sure?", "Acknowledge", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                try
                {
                    // Null if the sender is not a ModernButton or its DataContext is not an
                    // AlertNewsItem, which then reports the retrieval error.
                    var newsItem = (sender as ModernButton)?.DataContext as AlertNewsItem;
                    var alert = newsItem?.Alert;
                    if (alert == null)
                        throw new Exception("Unable to retrieve alert event definition.");
                    // A false return and any exception, including one from a missing view model,
                    // end in the catch, which logs and shows one generic error.
                    if (_viewModel.AcknowledgeAlert(alert.EventId))
                        ModernDialog.ShowMessage("Alert acknowledged.", "Alerts", MessageBoxButton.OK);
                    else
                        throw new Exception("Unable to acknowledge alert.");
                }
                catch (Exception ex)
                {
                    ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, "Error acknowledging alert.");
                    ModernDialog.ShowMessage("An error occurred during acknowledgement.  Please see logs.", "Error", MessageBoxButton.OK);
                }
            }
        }

        private void OnDetail(object sender, RoutedEventArgs e)
        {
            try
            {
                var newsItem = (sender as ModernButton)?.DataContext as AlertNewsItem;
                var alert = newsItem?.Alert;
                if (alert == null)
                    throw new Exception("Unable to retrieve alert event definition.");

                LoadChartView(alert.EventId);

            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, "Error opening alert.");
                ModernDialog.ShowMessage("An error occurred opening this alert.  Please see logs.", "Error", MessageBoxButton.OK);
            }
        }

        protected async void LoadChartView(long eventId)
        {
            try
            {
            var parentFrame = FindParentFrame(this);
            if (parentFrame == null)
                throw new Exception("Could not find parent container.");

            var viewModel = new AlertDetailChartViewerViewModel();
            // Create and bind chart view
            var chartView = new AlertDetailChartView();
            chartView.SetViewModel(viewModel);

            // wrap with a container that can revert to the previous content
            var container = new WelcomeAlertDetailContainer();
            // Captured before the frame's Content is replaced below; taken afterwards, it would
            // point at the container itself.
            container.RevertContent = parentFrame.Content;
            container.RevertUri = parentFrame.Source;
            container.RevertFrame = parentFrame;

            container.SetContent(chartView);

            // Event data is loaded before the swap, so the frame keeps showing the welcome page
            // until loading completes.
            await viewModel.LoadEventData(eventId);

            // and update the welcome page view
            parentFrame.Content = container;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, "Error opening alert.");
                ModernDialog.ShowMessage("An error occurred opening this alert.  Please see logs.", "Error", MessageBoxButton.OK);
            }

        }
        protected ModernFrame FindParentFrame(DependencyObject child)
        {
            var parentObject = System.Windows.Media.VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;

            if (parentObject is ModernFrame parent)
                return parent;

            return FindParentFrame(parentObject);
        }



    }
}
