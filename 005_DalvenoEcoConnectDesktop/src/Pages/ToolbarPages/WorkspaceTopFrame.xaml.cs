/*
 * Shown over an open workspace that has no product windows left after a tool closed (the main
 * menu is off meanwhile): the user goes back to the workspace, which turns the menu on again, or
 * to the tools.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;

namespace Dalveno.EcoConnectDesktop.Pages.ToolbarPages
{
    public partial class WorkspaceTopFrame : UserControl
    {
        public WorkspaceTopFrame()
        {
            InitializeComponent();
        }

        private void OnShowWorkspace(object sender, RoutedEventArgs e)
        {
            var wsm = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            wsm.CloseToolView();
            wsm.SetMainMenuVisibility(true);
        }

        private void OnShowTools(object sender, RoutedEventArgs e)
        {
            ((ModernWindow)Window.GetWindow(this)).ContentSource = new Uri("/ToolsHome/ToolsTopFrame.xaml", UriKind.Relative);
        }
    }
}
