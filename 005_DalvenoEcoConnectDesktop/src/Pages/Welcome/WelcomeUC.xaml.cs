/*
 * Hosts the welcome screen: a side menu switches among home, open and save tabs and moves a
 * marker, while other buttons open, create or close workspaces, or log out, through the
 * IWorkspaceManager from the service locator. SetViewModel hands one WelcomeScreenViewModel to
 * this control and its home and open tabs. Opening a layout disables actions and shows a loading
 * scrim, waits briefly on a worker thread, then calls the manager back on the UI thread. Reset is
 * what re-enables actions and hides the scrim afterwards. NewsListTemplateSelector picks the item
 * template for the news and alert list.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.ViewModel;
using Dalveno.EcoConnectDesktop.WorkspaceManager;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnectDesktop.Pages.Welcome
{
    public partial class WelcomeUC : UserControl
    {
        private WelcomeScreenViewModel _viewModel;

        public WelcomeUC()
        {
            InitializeComponent();
            CloseRequested = false;
        }

        /// <summary>
        /// Set to true only by the Close button here, after the current workspace has been closed.
        /// </summary>
        public bool CloseRequested { get; set; }

        public void SetViewModel(WelcomeScreenViewModel vm)
        {
            _viewModel = vm;
            // Initialise runs on each SetViewModel call, before the view model becomes the
            // DataContext of this control and its tabs.
            _viewModel.Initialise();
            DataContext = _viewModel;
            HomeTab.SetViewModel(_viewModel);
            OpenTab.DataContext = _viewModel;
        }

        internal void OnOpenLayout(long workspaceId)
        {
            // Guards against repeat clicks: actions stay disabled from here until Reset runs, so a
            // second open request is ignored.
            if (!_viewModel.ActionsEnabled) return;

            _viewModel.ActionsEnabled = false;
            LoadingScrim.Visibility = Visibility.Visible;
            // Must be captured here on the UI thread; PostOpenLayout runs on a worker thread,
            // where the UI synchronization context is not current.
            var mainUiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            Task.Factory.StartNew(() => PostOpenLayout(mainUiScheduler, workspaceId));
        }

        private void PostOpenLayout(TaskScheduler mainUiScheduler, long workspaceId)
        {
            // Sleeps on the worker rather than the UI thread, so the scrim can render before the
            // layout opens back on the UI scheduler.
            Thread.Sleep(500);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    CallOpenLayout(workspaceId);
                }
                catch (Exception ex)
                {
                    Reset();
                    MessageBox.Show(ex.Message);
                }
            }, CancellationToken.None, TaskCreationOptions.None, mainUiScheduler);
        }

        private void CallOpenLayout(long workspaceId)
        {
            var wsm = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            if (wsm == null)
                throw new Exception("Cannot find workspace manager.");

            // Id 0 means a new, empty layout; any other id opens that saved layout.
            if (workspaceId != 0)
                wsm.OpenLayoutById(workspaceId);
            else
                wsm.OpenNewLayout();
        }

        public void Reset()
        {
            _viewModel.ActionsEnabled = true;
            LoadingScrim.Visibility = Visibility.Collapsed;
            // Passing nulls works because ClickHome ignores its arguments.
            ClickHome(null, null);
        }

        private void ClickNewWorkspace(object sender, RoutedEventArgs e)
        {
            OnOpenLayout(0);
        }

        private void HandleLogout(object sender, RoutedEventArgs e)
        {
            // Logout exists only on the concrete WorkspaceManagerDefaultImpl; any other registered
            // implementation makes the cast null and throws.
            var wsm = ServiceLocator.Current.GetInstance<IWorkspaceManager>() as WorkspaceManagerDefaultImpl;
            if (wsm == null)
                throw new Exception("Cannot find workspace manager.");

            wsm.Logout();
        }

        private void ClickOpenWorkspace(object sender, RoutedEventArgs e)
        {            
            HomeTab.Visibility = Visibility.Collapsed;
            SaveTab.Visibility = Visibility.Collapsed;
            OpenTab.Visibility = Visibility.Visible;
            // Each tab click shows one tab, hides the other two and moves Marker to that menu
            // entry's offset.
            Marker.Margin = new Thickness(0, 174, 0, 0);

        }

        private void ClickSaveAsWorkspace(object sender, RoutedEventArgs e)
        {
            HomeTab.Visibility = Visibility.Collapsed;
            OpenTab.Visibility = Visibility.Collapsed;
            SaveTab.Visibility = Visibility.Visible;
            // Initialise runs on every click, resetting the save tab; in Save mode it may save at
            // once without a prompt.
            SaveTab.Initialise(WelcomeSave.SaveMode.SaveAs);
            Marker.Margin = new Thickness(0, 136, 0, 0);
        }

        private void ClickSaveWorkspace(object sender, RoutedEventArgs e)
        {
            HomeTab.Visibility = Visibility.Collapsed;
            OpenTab.Visibility = Visibility.Collapsed;
            SaveTab.Visibility = Visibility.Visible;
            SaveTab.Initialise(WelcomeSave.SaveMode.Save);
            Marker.Margin = new Thickness(0,97,0,0);
     
        }

        private void ClickHome(object sender, RoutedEventArgs e)
        {
            OpenTab.Visibility = Visibility.Collapsed;
            SaveTab.Visibility = Visibility.Collapsed;
            HomeTab.Visibility = Visibility.Visible;
            Marker.Margin = new Thickness(0, 8, 0, 0);
        }

        private void OnClickClose(object sender, RoutedEventArgs e)
        {
            var wsm = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            if (wsm == null)
                throw new Exception("Cannot find workspace manager.");

            wsm.CloseCurrentWorkspace();
            CloseRequested = true;
        }

        private void ClickOpenWorkspaceById(object sender, RoutedEventArgs e)
        {
            var wsm = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            if (wsm == null)
                throw new Exception("Cannot find workspace manager.");

            var button = sender as ModernButton;
            if (button == null || button.Tag == null)
                throw new Exception("Invalid workspace");

            // Same Tag rule as the open tab: a boxed long other than 0, otherwise it throws. This
            // opens the layout directly, without the scrim or the ActionsEnabled guard.
            var workspaceId = (button.Tag as long?).GetValueOrDefault();
            if (workspaceId == 0)
                throw new Exception("Invalid workspace");

            wsm.OpenLayoutById(workspaceId);
        }

    }

    /// <summary>
    /// Chooses the list template by the item's runtime type, checked in order. Types not listed,
    /// and null items, get null, which leaves the template choice to WPF.
    /// </summary>
    public class NewsListTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AlertTemplate { get; set; }
        public DataTemplate NewsTemplate { get; set; }
        public DataTemplate NewsLoadingTemplate { get; set; }
        public DataTemplate AlertsLoadingTemplate { get; set; }
        public DataTemplate NoAlertsTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EcoConnectDesktop.Model.News.EcoConnectNewsItem)
                return NewsTemplate;
            else if (item is EcoConnectDesktop.Model.News.AlertNewsItem)
                return AlertTemplate;
            else if (item is EcoConnectDesktop.Model.News.NewsLoadingPlaceholder)
                return NewsLoadingTemplate;
            else if (item is EcoConnectDesktop.Model.News.AlertsLoadingPlaceholder)
                return AlertsLoadingTemplate;
            else if (item is EcoConnectDesktop.Model.News.NoAlertsPlaceholder)
                return NoAlertsTemplate;
            else 
                return null;
        }
    }

    
}
