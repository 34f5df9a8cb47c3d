/*
 * Holds the list of workspace headers fetched from the workspace service, with loading, validity
 * and error state exposed through change notifications. RefreshFullList performs the fetch and
 * then raises SettingsReloaded whatever the outcome, so listeners read IsValid and Error to see
 * how it went.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc;

namespace Dalveno.EcoConnectDesktop.WorkspaceManager
{
    public class WorkspacesModel : NotifyPropertyChanged
    {

       /// <summary>
       /// Replaced wholesale on each successful refresh rather than edited in place; the setter
       /// raises no change notification.
       /// </summary>
       public ObservableCollection<WorkspaceHeader> AllWorkspaces
            {get; set;} = new ObservableCollection<WorkspaceHeader>();

        private bool _isValid;
        private bool _isLoading;
        private string _error="";

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                OnPropertyChanged("Error");
            }
        }

        public event EventHandler SettingsReloaded;
        public void InvokeSettingsUpdated()
        {
            SettingsReloaded?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Updates all of the workspaceUse for this user
        /// </summary>
        /// <returns></returns>
        public async Task RefreshFullList()
        {
            IsLoading = true;
            Error = "";

            try
            {
                var allWorkspaces = await EcoConnectWorkspaceService.GetAllWorkspace();
                AllWorkspaces = new ObservableCollection<WorkspaceHeader>(allWorkspaces);
                IsValid = true;
            }
            catch (Exception ex)
            {
                // On failure the previous headers stay in AllWorkspaces and Error carries the
                // exception message.
                IsValid = false;
                Error = ex.Message;
            }
            IsLoading = false;
            // Raised after IsLoading is cleared, on both the success and the failure path.
            InvokeSettingsUpdated();
        }






    }
}
