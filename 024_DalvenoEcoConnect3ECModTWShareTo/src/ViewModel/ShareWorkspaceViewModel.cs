/*
 * Holds the state behind the workspace share page: workspaces read from the workspace manager
 * (newest first), recipients fetched from the user service, the selected workspace, a news flag
 * and whether the send button is enabled. Reload fills both lists, and the view calls
 * UpdateCanPublish after selection changes. Publish sends the chosen workspace to the selected
 * recipients and reports success or failure by name. Setters raise PropertyChanged with the
 * property name.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Model.Layouts;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using EcoConnectUserSvc;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Dalveno.EcoConnect3.ECModTWShareTools.ViewModel
{
    public class ShareWorkspaceViewModel : NotifyPropertyChanged
    {
        private readonly ILoggingService _logger;
        private bool _enableSendButton;
        private bool _sendNews;
        private ObservableCollection<WorkspaceSummary> _workspaces = [];
        private WorkspaceSummary _selectedWorkspace;
        /// <summary>
        /// Both loading flags start true so the page shows loading before Reload runs.
        /// </summary>
        private bool _workspacesLoading = true;
        private bool _recipientsLoading = true;

        public ShareWorkspaceViewModel()
        {
            _logger = ServiceLocator.Current.GetInstance<ILoggingService>();
        }

        /// <summary>
        /// Reload recipients list and workspaces.
        /// </summary>
        public void Reload()
        {
            // Make sure that the workspaces list is loading.
            WorkspacesLoading = true;
            RecipientsLoading = true;

            // Start loading the workspace list
            LoadWorkspaces();
            // LoadWorkspaces runs synchronously before this. If it throws, recipients are not
            // requested and the exception leaves Reload. LoadRecipients is async void, so Reload
            // returns before the recipient list arrives.
            LoadRecipients();
        }

        public bool? IsEnable
        {
            get
            {
                var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
                // Null when no credential manager is resolved. Otherwise it is true only if
                // PUBLISH_WORKSPACE is among the capabilities.
                return credentialManager?.Capabilities.Contains("PUBLISH_WORKSPACE");
            }
        }
        public bool EnableSendButton
        {
            get => _enableSendButton;

            set
            {
                _enableSendButton = value;
                OnPropertyChanged("EnableSendButton");
            }
        }

        public bool SendNews
        {
            get => _sendNews;

            set
            {
                _sendNews = value;
                OnPropertyChanged("SendNews");
            }
        }

        public ObservableCollection<WorkspaceSummary> Workspaces
        {
            get => _workspaces;

            set
            {
                _workspaces = value;
                OnPropertyChanged("Workspaces");
            }
        }

        public WorkspaceSummary SelectedWorkspace
        {
            get => _selectedWorkspace;

            set
            {
                // Does not recompute the send button; the view calls UpdateCanPublish from its
                // selection handler for that.
                _selectedWorkspace = value;
                OnPropertyChanged("SelectedWorkspace");
            }
        }

        // Flag to control workspace reloading.
        public bool WorkspacesLoading
        {
            get => _workspacesLoading;

            set
            {
                _workspacesLoading = value;
                OnPropertyChanged("WorkspacesLoading");
            }
        }

        private void LoadWorkspaces()
        {
            // Get up the workspace list.
            var workspaceManager = ServiceLocator.Current.GetInstance<IWorkspaceManager>() ?? throw new Exception("No workspace manager.");
            // A null manager from the locator has already stopped loading with an exception on the
            // line above.
            var workspaceList = workspaceManager.GetAvailableWorkspaces();
            var queriedWorkspaces = new ObservableCollection<WorkspaceSummary>();
            // Newest LastUpdateUtc comes first, and a workspace whose time is DateTime.MinValue
            // sorts last. The collection is filled completely before it is assigned, so the
            // binding sees a single replacement.
            foreach (var item in workspaceList.OrderByDescending(p => p.LastUpdateUtc))
            {
                queriedWorkspaces.Add(item);
            }

            Workspaces = queriedWorkspaces;
            WorkspacesLoading = false;
        }

        // Flag to control loading of recipients list.
        public bool RecipientsLoading
        {
            get => _recipientsLoading;

            set
            {
                _recipientsLoading = value;
                OnPropertyChanged("RecipientsLoading");
            }
        }

        // The recipients list.
        public ObservableCollection<RecipientModel> Recipients { get; set; }

        private async void LoadRecipients()
        {
            // Get up the recipients list.
            try
            {
                var recipientsList = await EcoConnectUserService.GetSystemUserList();
                recipientsList = recipientsList.OrderBy(p => p.UserName).ToList();
                Recipients = new ObservableCollection<RecipientModel>(recipientsList);
                // Recipients is an auto-property whose setter raises no notification, so the
                // change is announced here.
                OnPropertyChanged("Recipients");
                RecipientsLoading = false;
            }
            catch (Exception ex)
            {
                _logger?.LogException(ex, "Error getting contact list for share workspace: ");
                ModernDialog.ShowMessage("An error occurred retrieving your contact list.", "Error", MessageBoxButton.OK);
                // If loading fails the first time, Recipients stays null, which UpdateCanPublish
                // treats as no recipients selected.
                RecipientsLoading = false;
            }
        }

        /// <summary>
        /// Update the current state of whether or not we have enough items to publish.
        /// </summary>
        public void UpdateCanPublish()
        {
            if (SelectedWorkspace == null)
            {
                EnableSendButton = false;
                return;
            }

            // Get the count for the recipients that are selected.
            var workspaceRecipients = Recipients?.Count(p => p.IsSelected) ?? 0;
            if (workspaceRecipients > 0)
            {
                EnableSendButton = true;
                return;
            }

            EnableSendButton = false;
        }

        public async System.Threading.Tasks.Task Publish()
        {
            // Get the workspace id.
            var workspaceId = SelectedWorkspace.LayoutId;

            // Get up the list of selected recipients
            var selRecipients = Recipients.Where(p => p.IsSelected).ToList();
            // Selected recipients without a PartyId are dropped. If every selected one lacks it,
            // an empty list is sent to the service.
            var recipients = selRecipients.Where(p => p.PartyId.HasValue).Select(p => p.PartyId.Value).ToList();

            // Call the publish method on the service
            var res = await EcoConnectWorkspaceService.PublishWorkspace(workspaceId, recipients, SendNews);

            // PublishWorkspace returns a bool, which is turned into a success or failure message
            // naming the workspace. Exceptions from the call propagate to the caller.
            ModernDialog.ShowMessage(res ? "Publish " + SelectedWorkspace.Name + " successful" : "Failed to publish " + SelectedWorkspace.Name,
                "Publish Workspaces.", MessageBoxButton.OK);
        }
    }
}
