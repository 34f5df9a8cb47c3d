/*
 * Hosts one tool's view inside the ToolContainer grid as navigable Modern UI content. SetProvider
 * places the provider's view, records its name for binding and hides the workspace manager's main
 * menu. Unloading shows the menu again and reports that tools closed. Navigating away first asks
 * the user to confirm, using ToolName in the dialog title. The frame works only with
 * WorkspaceManagerDefaultImpl as the registered IWorkspaceManager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.WorkspaceManager;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace Dalveno.EcoConnectDesktop.ToolsHome
{
  /// <summary>
  /// Interaction logic for ToolContainerFrame.xaml
  /// </summary>
  public partial class ToolContainerFrame : UserControl, IToolContainer, IContent
  {

    public string ToolName { get; set; }

    public IToolProvider ToolProvider { get; set; }

    public ToolContainerFrame()
    {
      InitializeComponent();
      Loaded += FrameLoaded;
      Unloaded += FrameUnloaded;
    }

    #region Helper

    /// <summary>
    /// Throws unless the registered workspace manager is the concrete WorkspaceManagerDefaultImpl,
    /// because the menu and tool methods used here come from that type.
    /// </summary>
    protected WorkspaceManagerDefaultImpl GetWsManager()
    {
      WorkspaceManagerDefaultImpl manager =
        ServiceLocator.Current.GetInstance<IWorkspaceManager>() as WorkspaceManagerDefaultImpl;
      if (manager == null)
      {
        throw new Exception("Cannot find workspace manager.");
      }
      return manager;
    }

    /// <summary>
    /// Undoes the menu hiding done by SetProvider and tells the manager that the tool view has
    /// closed.
    /// </summary>
    private void FrameUnloaded(object sender, RoutedEventArgs e)
    {
      GetWsManager()?.SetMainMenuVisibility(true);
      GetWsManager()?.ToolsClosed();
    }

    #endregion Helper

    #region IToolContainer Methods

    public void SetProvider(IToolProvider provider)
    {
      ToolProvider = provider;
      // ToolName is set before DataContext so bindings see the name on their first read, and it
      // also feeds the close prompt's title.
      ToolName = ToolProvider.Name;
      UIElement element = ToolProvider.View;
      // Clearing first means the grid only ever holds one tool view.
      ToolContainer.Children.Clear();
      ToolContainer.Children.Add(element);
      DataContext = this;
      GetWsManager()?.SetMainMenuVisibility(false);
    }

    private void FrameLoaded(object sender, RoutedEventArgs e)
    {

    }

    public void CloseView(bool retainInMemory)
    {
    }

    #endregion IToolContainer Methods

    #region IContent Implementation

    public void DoSaveSettings()
    {
    }

    public void DoLoadSettings()
    {
    }

    public void OnFragmentNavigation(FragmentNavigationEventArgs e)
    {
      // Not going to use it
    }

    public void OnNavigatedFrom(NavigationEventArgs e)
    {
    }

    public void OnNavigatedTo(NavigationEventArgs e)
    {
      // Not going to use it
    }

    public void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
      // Only a No answer cancels; any other result lets navigation, and so the tool's closing, go
      // ahead.
      MessageBoxResult r = ModernDialog.ShowMessage("Are you sure you want to close this tool?",
       "Close " + ToolName, MessageBoxButton.YesNo);

      if (r == MessageBoxResult.No)
      {
        e.Cancel = true;
      }
    }

    #endregion IContent Implementation
  }
}
