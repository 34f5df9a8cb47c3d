/*
 * Serves as the top tools page inside a Modern UI frame. Every time it loads, it creates a new
 * ToolsViewModel from its parent ModernFrame and makes that its DataContext. Every time it
 * unloads, unless a tool opened from it took its place in that frame, it tells the workspace
 * manager that tools closed. Its navigation handlers do nothing,
 * so leaving this page is never blocked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.ToolsHome.model;
using Dalveno.EcoConnectDesktop.WorkspaceManager;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace Dalveno.EcoConnectDesktop.ToolsHome
{

  /// <summary>
  /// Interaction logic for ToolsTopFrame.xaml
  /// </summary>
  public partial class ToolsTopFrame : UserControl, IContent
  {
    private ModernFrame _frame;

    public ToolsTopFrame()
    {
      InitializeComponent();
      Loaded += (sender, e) =>
      {
        // The cast needs the direct parent to be a ModernFrame and throws otherwise; a fresh view
        // model on each load means no view-model state survives an unload and reload.
        _frame = (ModernFrame)Parent;
        ToolsViewModel viewModel = new ToolsViewModel(_frame);
        DataContext = viewModel;
      };

      Unloaded += (sender, e) =>
      {
        if (_frame?.Content is ToolContainerFrame)
          return;
        GetWsManager()?.ToolsClosed();
      };
    }

    // A tile of the tool list was clicked: open its tool.
    private void OnToolClicked(object sender, EventArgs e)
    {
      (DataContext as ToolsViewModel)?.OpenToolCommand.Execute(((FrameworkElement)sender).DataContext);
    }

    #region Helper

    /// <summary>
    /// Like the tool container's helper, it throws unless the registered manager is the concrete
    /// WorkspaceManagerDefaultImpl.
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
    #endregion Helper

    #region IContent Implementation

    public void OnNavigatedFrom(NavigationEventArgs e)
    {
    }

    public void OnFragmentNavigation(FragmentNavigationEventArgs e)
    {
      // Not going to use it
    }

    public void OnNavigatedTo(NavigationEventArgs e)
    {
      // Not going to use it
    }

    public void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
      // Not going to use it
    }

    #endregion IContent Implementation
  }
}
