/*
 * Handles the Open and Delete buttons of the saved-workspace list. Each handler reads the
 * workspace id from the button's Tag and acts through the IWorkspaceManager from the service
 * locator. A successful delete asks the WelcomeScreenViewModel in the DataContext to reload its
 * list.
 */
using System;
using System.Windows.Controls;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using System.Windows;

namespace Dalveno.EcoConnectDesktop.Pages.Welcome
{
    public partial class WelcomeOpen : UserControl
    {
        public WelcomeOpen()
        {
            InitializeComponent();
        }

        private void ClickOpenWorkspace(object sender, RoutedEventArgs e)
        {
            var wsm = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            if (wsm == null)
                throw new Exception("Cannot find workspace manager.");

            var button = sender as ModernButton;
            if (button == null || button.Tag == null)
                throw new Exception("Invalid workspace");

            // Tag must hold a boxed long: a boxed int such as 5 fails the as-cast, becomes 0 and
            // is rejected just like a real 0.
            var workspaceId = (button.Tag as long?).GetValueOrDefault();
            if (workspaceId == 0)
                throw new Exception("Invalid workspace");

            wsm.OpenLayoutById(workspaceId);
        }

        private async void ClickDeleteWorkspace(object sender, RoutedEventArgs e)
        {
            var wsm = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            if (wsm == null)
                throw new Exception("Cannot find workspace manager.");

            var button = sender as ModernButton;
            if (button == null || button.Tag == null)
                throw new Exception("Invalid workspace");

            var workspaceId = (button.Tag as long?).GetValueOrDefault();
            if (workspaceId == 0)
                throw new Exception("Invalid workspace");

            // The manager is called only after Yes; any other answer leaves the workspace
            // untouched.
            var result = ModernDialog.ShowMessage("Are you sure you want to delete this workspace?", "Delete workspace", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                var delResult = await wsm.DeleteWorkspace(workspaceId);
                if (delResult)
                {
                    // DataContext is the WelcomeScreenViewModel that WelcomeUC assigns to this
                    // tab; without it the delete still happened but the list is not refreshed.
                    var vm = DataContext as WelcomeScreenViewModel;
                    if (vm == null)
                        return;
                    vm.RefreshWorkspaces();
                }
            }
        }

        
    }
    
}
