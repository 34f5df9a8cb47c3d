/*
 * Saves the current workspace layout either directly under its current name or after prompting for
 * a name. Initialise picks the path and must run first, since it fetches the workspace manager the
 * other methods use. Both paths end in DoSaveWorkspaceAs, which shows progress, saves, shows the
 * result text and then closes the tool view.
 */
using System;
using System.Windows.Controls;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using Dalveno.EcoConnect2.ECCommonServices.Model.Layouts;
using FirstFloor.ModernUI.Windows.Controls;
using System.Threading.Tasks;

namespace Dalveno.EcoConnectDesktop.Pages.Welcome
{
    public partial class WelcomeSave : UserControl
    {
        public enum SaveMode
        {
            Save,
            SaveAs
        }

        SaveMode _saveMode = SaveMode.Save;
        private IWorkspaceManager _wsm;
        public WelcomeSave()
        {
            InitializeComponent();
            // Focus requested in PerformSaveAs can come before the prompt is loaded, so focus is
            // applied again once it is.
            PromptBox.Loaded += PromptBoxLoaded;
        }

        private void PromptBoxLoaded(object sender, RoutedEventArgs e)
        {
            PromptEdit.Focus();
        }

        public void Initialise(SaveMode mode)
        {
            WaitingBox.Visibility = Visibility.Collapsed;
            PromptBox.Visibility = Visibility.Collapsed;
            PromptMsg.Text = "Enter a name for the workspace.";

            _saveMode = mode;
            _wsm = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            // Plain Save skips the prompt only when the manager reports the workspace can be
            // saved; otherwise it falls back to the Save As prompt.
            if (((_saveMode == SaveMode.Save) && (_wsm.CanSaveWorkspace())))
            {
                WorkspaceSummary summary = _wsm.GetWorkspaceSummaryByName(_wsm.GetCurrentWorkspaceName());
                // The layout id comes from looking up the current name; a null summary passes a
                // null id.
                DoSaveWorkspaceAs(_wsm.GetCurrentWorkspaceName(), summary?.LayoutId);
            }
            else
            {
                PerformSaveAs();
            }
        }

        private void PerformSaveAs()
        {
            PromptBox.Visibility = Visibility.Visible;
            var wsName = _wsm.GetCurrentWorkspaceName();
            PromptEdit.Text = string.IsNullOrEmpty(wsName) ? "" : wsName;
            PromptEdit.Focus();
        }
        
        private void ClickSave(object sender, System.Windows.RoutedEventArgs e)
        {
            var wsName = PromptEdit.Text;
            if (string.IsNullOrWhiteSpace(wsName))
            {
                PromptMsg.Text = "Invalid workspace name.  Please try again.";
            }
            else
            {
                var summary = _wsm.GetWorkspaceSummaryByName(wsName);
                // A summary with the same name means this save will overwrite that layout, so its
                // LayoutId is passed on.
                if (summary != null)
                {
                    var result = ModernDialog.ShowMessage("Are you sure you want to overwrite this workspace?",
                        "Save workspace", MessageBoxButton.YesNo);
                    // Only No cancels; the prompt stays open with focus back in the name box.
                    if (result == MessageBoxResult.No)
                    {
                        PromptEdit.Focus();
                        return;
                    }
                }

                DoSaveWorkspaceAs(wsName, summary?.LayoutId);
            }
        }

        private async void DoSaveWorkspaceAs(string workspaceName, long? id)
        {
            PromptBox.Visibility = Visibility.Collapsed;
            WaitingBox.Visibility = Visibility.Visible;
            MessageBlock.Text = "Saving...";
            // Fixed pauses: 500 ms before saving so "Saving..." is seen, then 800 ms showing the
            // manager's result string before the tool view closes.
            await Task.Delay(500);
            var result = _wsm.SaveWorkspaceAs(workspaceName, id);
            MessageBlock.Text = result;
            await Task.Delay(800);
            WaitingBox.Visibility = Visibility.Collapsed;
            _wsm.CloseToolView();
        }
    }
}
