/*
 * Hosts the workspace's docking manager over the layouts manager's current workspace. It hands
 * the docking manager to the main window, the layouts manager and the layout page view model.
 * When the welcome screen asked for a saved workspace before this page existed, the page opens it
 * once it is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.ViewModel;
using Dalveno.EcoConnectDesktop.WorkspaceManager;

namespace Dalveno.EcoConnectDesktop.Pages
{
    public partial class LayoutHomePage : UserControl
    {
        public LayoutHomePage()
        {
            InitializeComponent();
            AttachDockManager();
            Loaded += OnLoaded;
        }

        private void AttachDockManager()
        {
            var wsm = (WorkspaceManagerDefaultImpl)ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            DataContext = wsm.LayoutsManager;
            wsm.LayoutsManager.DockingManager = DockManager;
            ((MainWindow)Application.Current.MainWindow).DockManager = DockManager;
            ServiceLocator.Current.GetInstance<ViewModelLocator>().LayoutPage.DockManagerRef = DockManager;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AttachDockManager();
            var layoutPage = ServiceLocator.Current.GetInstance<ViewModelLocator>().LayoutPage;
            if (!layoutPage.RequireDeserialization)
                return;
            layoutPage.RequireDeserialization = false;
            ServiceLocator.Current.GetInstance<IWorkspaceManager>().OpenLayoutById(layoutPage.RequestedLayoutId);
        }
    }
}
