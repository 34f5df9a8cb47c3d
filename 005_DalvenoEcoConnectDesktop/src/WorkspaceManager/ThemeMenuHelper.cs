/*
 * Syncs the check marks of the six theme menu items with the current workspace's theme name. An
 * item is checked when its CommandParameter equals that name, so with distinct parameters at most
 * one is checked. A stored name that matches no parameter leaves all six unchecked.
 */
using Dalveno.EcoConnect2.ECCommonServices.MenuService;
using Dalveno.EcoConnectDesktop.Workspace;

namespace Dalveno.EcoConnectDesktop.WorkspaceManager
{
   public class ThemeMenuHelper {

      public MenuItemViewModel MetroViewModel { get; set; }
      public MenuItemViewModel AeroViewModel { get; set; }
      public MenuItemViewModel VS2010ViewModel { get; set; }
      public MenuItemViewModel ClassicViewModel { get; set; }
      public MenuItemViewModel ExpressionLViewModel { get; set; }
      public MenuItemViewModel ExpressionDViewModel { get; set; }

      /// <summary>
      /// All six item properties and lm.CurrentWorkspace must be set; comparing the name with a
      /// non-string parameter always yields false.
      /// </summary>
      public void UpdateModelSelection(LayoutsManager lm) {
         MetroViewModel.IsChecked = lm.CurrentWorkspace.CurrentWorkspaceThemeName.Equals(MetroViewModel.CommandParameter);
         AeroViewModel.IsChecked = lm.CurrentWorkspace.CurrentWorkspaceThemeName.Equals(AeroViewModel.CommandParameter);
         VS2010ViewModel.IsChecked = lm.CurrentWorkspace.CurrentWorkspaceThemeName.Equals(VS2010ViewModel.CommandParameter);
         ClassicViewModel.IsChecked = lm.CurrentWorkspace.CurrentWorkspaceThemeName.Equals(ClassicViewModel.CommandParameter);
         ExpressionLViewModel.IsChecked = lm.CurrentWorkspace.CurrentWorkspaceThemeName.Equals(ExpressionLViewModel.CommandParameter);
         ExpressionDViewModel.IsChecked = lm.CurrentWorkspace.CurrentWorkspaceThemeName.Equals(ExpressionDViewModel.CommandParameter);
      }
   }
}
