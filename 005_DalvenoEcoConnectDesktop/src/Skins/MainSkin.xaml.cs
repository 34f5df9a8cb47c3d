/*
 * Handlers of the main window's skin. Home shows the welcome screen, with its save and close
 * actions when a workspace is open; Tools shows the tools home (leaving an open tool first); Exit
 * closes the application after the unsaved-workspace check. The workspace commands do not requery
 * themselves, so each menu asks its commands again when it opens.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.ViewModel;
using Dalveno.EcoConnectDesktop.Windows;
using Dalveno.EcoConnectDesktop.WorkspaceManager;

namespace Dalveno.EcoConnectDesktop.Skins
{
    public partial class MainSkin : ResourceDictionary
    {
        private static readonly Uri ToolsUri = new Uri("/ToolsHome/ToolsTopFrame.xaml", UriKind.Relative);

        public MainSkin()
        {
            InitializeComponent();
        }

        private static WorkspaceManagerDefaultImpl Manager =>
            ServiceLocator.Current.GetInstance<IWorkspaceManager>() as WorkspaceManagerDefaultImpl;

        private static bool IsSignedIn() => ServiceLocator.Current.GetInstance<ICredentialManager>().IsAuthenticated;

        private void OnHomeClick(object sender, RoutedEventArgs e)
        {
            if (!IsSignedIn())
                return;
            ServiceLocator.Current.GetInstance<ViewModelLocator>().WelcomeScreen.IsWorkspaceActive = Manager.CurrentWorkspace.WorkspaceIsActive;
            ((Ec3MainWindow)Window.GetWindow((DependencyObject)sender)).ContentSource = new Uri("/Pages/WelcomePage.xaml", UriKind.Relative);
        }

        private void OnToolsClick(object sender, RoutedEventArgs e)
        {
            if (!IsSignedIn())
                return;
            var window = (Ec3MainWindow)Window.GetWindow((DependencyObject)sender);
            // A tool replaces the tools page inside the frame, so the same source is left first.
            if (ToolsUri.Equals(window.ContentSource))
                window.ContentSource = null;
            window.ContentSource = ToolsUri;
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            Manager.ExecuteExitApp();
        }

        private void OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            foreach (var item in ((MenuItem)sender).Items.OfType<MenuItem>())
                (item.Command as RelayCommand<object>)?.RaiseCanExecuteChanged();
        }
    }
}
