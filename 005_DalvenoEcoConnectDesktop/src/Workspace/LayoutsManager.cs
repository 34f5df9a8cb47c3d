/*
 * Runs the lifecycle of the docked workspace: create, open, save, save-as, close and delete,
 * offered to menus as lazily built relay commands. Any action that would replace or close the
 * current workspace first runs a save check. When the workspace is active and dirty, the check
 * asks whether to save and then reports through a callback whose bool argument means abort.
 * Pending callbacks and the chosen delete target live in fields between dialog steps, so a second
 * flow started before the first ends would overwrite them. Saving serializes the workspace, sends
 * it to the workspace service and then refreshes the server layout list; opening fetches a layout
 * by id and replays its AvalonDock XML into the DockingManager.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;
using AvalonDock.Layout;
using AvalonDock.Layout.Serialization;
using FirstFloor.ModernUI.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Model.Layouts;
using Dalveno.EcoConnectDesktop.Services;
using Dalveno.EcoConnectDesktop.Services.SimpleParam;
using Dalveno.EcoConnectDesktop.Services.UserPreferences;
using Dalveno.EcoConnectDesktop.Workspace.Model;
using Dalveno.EcoConnectDesktop.WorkspaceManager;
using Dalveno.EcoConnectDesktop.WorkspaceUI;

namespace Dalveno.EcoConnectDesktop.Workspace
{
    public class LayoutsManager : NotifyPropertyChanged
    {
        #region Inner classes

        /// <summary>
        /// Outcome of a save check. Completed means the caller's action may go on, whether the user
        /// saved or declined. Aborted means the user cancelled and the action must stop.
        /// </summary>
        public enum SaveCheckResponse
        {
            Completed,
            Aborted
        }

        /// <summary>
        /// Pairs a save-check outcome with the name typed into the save dialog; Value stays null
        /// when Result is Aborted.
        /// </summary>
        internal class StringResponse
        {
            public SaveCheckResponse Result;
            public string Value;
        }

        #endregion

        #region Private members

        /// <summary>
        /// A single workspace object is reused for the manager's whole life; new, open and close
        /// reset its contents in place rather than replacing it.
        /// </summary>
        private Model.Workspace _currentWorkspace;
        private DockingManager _dockingManager;

        /// <summary>
        /// Callback waiting on the current pre-action save check; it is invoked with true to abort
        /// or false to continue, then set back to null.
        /// </summary>
        private OnPreActionCompleteCallback _currentPresaveCheckCallback;

        // Used for Save Workspace As
        private const string SaveWsAsHeader = "Save workspace";
        private const string SaveWsAsPrompt = "Enter a name for this workspace";
        /// <summary>
        /// Follow-on kept while the asynchronous save-as name prompt is open, so a pending new,
        /// open or close can resume once a name has been chosen.
        /// </summary>
        private OnPreActionCompleteCallback _workspaceAsFollowOn;

        // Used to select a workspace to be opened
        private const string SelectWorkspaceHeader = "Select workspace";
        private const string SelectWorkspacePrompt = "Choose a workspace from the list:";

        // Used when closing a workspace
        private OnPreActionCompleteCallback _closeWorkspaceFollowOn;

        // Used when deleting a workspace
        private const string DeleteWsHeader = "Delete workspace";
        private const string DeleteWsMessage = "Select a workspace to delete:";
        /// <summary>
        /// Workspace picked from the delete list, held between the selection callback and the
        /// confirmation callback.
        /// </summary>
        private WorkspaceHeader _currentDeleteWsTarget;        

        #endregion

		#region Commands

        private RelayCommand<object> _closeWorkspaceCommand;
        private RelayCommand<object> _newWorkspaceCommand;
        private RelayCommand<object> _saveWorkspaceCommand;
        private RelayCommand<object> _saveWorkspaceAsCommand;
        private RelayCommand<object> _openWorkspaceCommand;
        private RelayCommand<object> _deleteWorkspaceCommand;
        #endregion

        #region Constructors

        /// <summary>
        /// The manager registers itself with ManagedContentModel before it builds the Workspace,
        /// which is handed this manager.
        /// </summary>
        public LayoutsManager()
        {
            var paramUi = new SimpleParamUiImpl();
            SimpleParameterUi = paramUi;

            ManagedContentModel.SetLayoutsManager(this);
            _currentWorkspace = new Model.Workspace(this);
        }

        #endregion

        #region Public properties

        public ISimpleParameterUi SimpleParameterUi { get; set; }

        public Model.Workspace CurrentWorkspace
        {
            get { return _currentWorkspace; }
            set { _currentWorkspace = value; OnPropertyChanged("CurrentWorkspace"); }
        }

        /// <summary> Called from other classes when something a change to a workspace has been made
        /// and we need to flag that a save is outstanding.  It is called by a window
        /// size changed event.
        /// </summary>
        public void HandleMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (CurrentWorkspace != null)
                CurrentWorkspace.WorkspaceDirty = true;
        }

        public WorkspacesModel WorkspaceModel { get; set; }

        /// <summary>
        /// Falls back to a new empty collection when no WorkspacesModel is set, so callers can
        /// count and search it without checking the model for null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<WorkspaceHeader> AvailableWorkspaces
        {
            get
            {
                if (WorkspaceModel == null)
                    return new System.Collections.ObjectModel.ObservableCollection<WorkspaceHeader>();

                return WorkspaceModel.AllWorkspaces;
            }
        }

        /// <summary>
        /// Must be set before GetLayoutXml or any open, since both build an XmlLayoutSerializer
        /// over it.
        /// </summary>
        public DockingManager DockingManager { get { return _dockingManager; } set { _dockingManager = value; } }

        /// <summary>
        /// Writes the whole current dock layout through AvalonDock's XML serializer into memory and
        /// returns it as one string.
        /// </summary>
        public string GetLayoutXml()
        {
            XmlLayoutSerializer layoutSerializer = new XmlLayoutSerializer(_dockingManager);
            
            var stringWriter = new System.IO.StringWriter();
            layoutSerializer.Serialize(stringWriter);
            
            return stringWriter.ToString();
        }


        #endregion

		#region Save workspace methods
        /// <summary> The user has triggered an event which  requires a currently running
        /// workspace to have been saved - e.g. open another workspace.
        /// </summary>
        internal SaveCheckResponse PromptUserForWsSave()
        {
            // An inactive or clean workspace has nothing to save, so the caller goes ahead without
            // being asked.
            if (!CurrentWorkspaceSavable())
                return SaveCheckResponse.Completed;

            var msgResult = ModernDialog.ShowMessage("Do you wish to save this workspace first?",
                                                    "Save workspace first?", MessageBoxButton.YesNoCancel);

            if (msgResult.Equals(MessageBoxResult.Cancel) || msgResult.Equals(MessageBoxResult.None))
                return SaveCheckResponse.Aborted;

            if (msgResult.Equals(MessageBoxResult.No))
                return SaveCheckResponse.Completed;

            // Must have said "Yes"
            if (CurrentWorkspace.ExistsInPersistence)
            {
                // Save and continue
                SaveCurrentWorkspace();
                return SaveCheckResponse.Completed;
            }

            // A workspace that has never been stored has no name yet, so Yes leads into the
            // save-as flow, and that flow's result becomes the result here (Aborted if the name
            // dialog is cancelled).
            return PromptUserForWsSaveAs();
        }
        /// <summary>
        /// Repeats the name prompt until it settles. A cancelled prompt aborts, an unused name is
        /// saved as new, and a used name asks whether to overwrite, where No returns to the prompt.
        /// Example: enter an existing name, answer No, then enter a fresh name; the fresh name is
        /// saved with id 0.
        /// </summary>
        internal SaveCheckResponse PromptUserForWsSaveAs()
        {
            // Name lookup and CurrentWorkspace come from the concrete WorkspaceManagerDefaultImpl,
            // so any other registered implementation makes this throw.
            var wsService = ServiceLocator.Current.GetInstance<IWorkspaceManager>() as WorkspaceManagerDefaultImpl;
            if (wsService == null)
                throw new Exception("Workspace manager failed to load.");

            StringResponse nameResponse;
            WorkspaceSummary summary;
            do
            {
                nameResponse = PromptForWsName();
                if (nameResponse.Result.Equals(SaveCheckResponse.Aborted))
                    return nameResponse.Result;

                // Does the name already exist - if so, check with user if they want to overwrite
                summary = wsService.GetWorkspaceSummaryByName(nameResponse.Value);
                // The id is the existing layout's LayoutId when overwriting and 0 otherwise; it is
                // set on the workspace manager's current workspace before anything is persisted.
                wsService.CurrentWorkspace.DatabaseId = summary == null ? 0 : summary.LayoutId;

                if (summary != null)
                {
                    var r = ModernDialog.ShowMessage("The name is already in use.  Do you want to overwrite this workspace?",
                        "Overwrite workspace", MessageBoxButton.YesNo);

                    // Any answer other than No accepts the overwrite and leaves the loop.
                    if (!r.Equals(MessageBoxResult.No))
                        break;
                }
                else
                    break;

            } while (true);

            // Both branches persist under the chosen name; the split only records which case
            // applied.
            if (summary != null)
                HandleWsOverwrite(nameResponse.Value);
            else
                HandleWsSaveAs(nameResponse.Value);

            return SaveCheckResponse.Completed;
        }

        private void HandleWsSaveAs(string name)
        {
            PersistCurrentWorkspace(name);
        }
        private void HandleWsOverwrite(string name)
        {
            PersistCurrentWorkspace(name);
        }

        /// <summary>
        /// Shows the name popup modally. It returns Aborted unless the dialog closes with
        /// DialogResult true; otherwise it returns the control's NameValue.
        /// </summary>
        internal StringResponse PromptForWsName()
        {
            var uc = new PopupSaveWsUC();

            var dlg = new ModernDialog
            {
                Title = SaveWsAsHeader,
                Content = uc,
            };

            // Having set up the content view model, now need to hook up Ok button
            // to screen validation.. 
            dlg.Buttons = new Button[] { dlg.OkButton, dlg.CancelButton };

            // Only the leading OK button is handled. When its content is the string "ok", it is
            // given to the control and disabled until the control enables it; the loop stops at
            // the first button that is not that string.
            foreach (Button b in dlg.Buttons)
            {
                var buttonKey = (b.Content as string);

                if (buttonKey == null)
                    break;

                if (!buttonKey.Equals("ok"))
                    break;

                uc.OkBtn = b;
                b.IsEnabled = false;
            }


            dlg.ShowDialog();

            var dlgresult = dlg.DialogResult;
            if (dlgresult == null || (!dlgresult.Value))
            {
                return new StringResponse { Result = SaveCheckResponse.Aborted };
            }

            return new StringResponse {Value = uc.NameValue, Result = SaveCheckResponse.Completed};
        }

        /// <summary>
        /// Callback form of the save check, and any earlier pending callback is cleared first. When
        /// there is nothing to save, the callback runs at once with false and no dialog appears.
        /// When askFirst is false, the question is skipped and the save starts directly.
        /// </summary>
        internal void CompletePreActionSaveCheck(OnPreActionCompleteCallback callback, bool askFirst)
        {
            _currentPresaveCheckCallback = null;

            if (!CurrentWorkspaceSavable())
            {
                callback.Invoke(false);
                return;
            }

            _currentPresaveCheckCallback = callback;

            if (askFirst)
            {
                ModernDialog dlg = new ModernDialog
                {
                    Title = "Save workspace first?",
                    Content = "Do you wish to save this workspace first?"
                };
                // Offers Yes, No and Cancel; the MessageBoxResult read after the dialog closes is
                // passed to HandlePromptForSaveResponse.
                dlg.Buttons = new Button[] { dlg.YesButton, dlg.NoButton, dlg.CancelButton };
                dlg.ShowDialog();

                var result = dlg.MessageBoxResult;
                HandlePromptForSaveResponse(result);
            }
            else
                DoPreActionSave();
        }

        /// <summary>Returns true if the current workspace is in a condition where it should be
        /// saved. Otherwise false.
        /// </summary>
        private bool CurrentWorkspaceSavable()
        {
            // A workspace counts as savable only when it is both active and dirty.
            if (!CurrentWorkspace.WorkspaceIsActive)
                return false;

            if (!CurrentWorkspace.WorkspaceDirty)
                return false;

            return true;
        }

        /// <summary>
        /// No continues with false; Cancel, or closing the dialog, aborts with true. Yes saves.
        /// </summary>
        private void HandlePromptForSaveResponse(MessageBoxResult response)
        {
            if (response == MessageBoxResult.No)
            {
                // Continue without save
                _currentPresaveCheckCallback.Invoke(false);
                _currentPresaveCheckCallback = null;
                return;
            }
            if (response == MessageBoxResult.Cancel || response == MessageBoxResult.None)
            {
                // Abort - just return immediately to abort what was happening
                _currentPresaveCheckCallback.Invoke(true);
                _currentPresaveCheckCallback = null;
                return;
            }

            DoPreActionSave();
        }

        /// <summary>
        /// A stored workspace is saved in place and the callback continues at once. An unstored one
        /// needs a name, which is asked asynchronously, so the callback is handed on to run after
        /// CompleteSaveWorkspaceAs.
        /// </summary>
        private void DoPreActionSave()
        {
            if (CurrentWorkspace.ExistsInPersistence)
            {
                // Save and continue
                SaveCurrentWorkspace();
                _currentPresaveCheckCallback.Invoke(false);
                _currentPresaveCheckCallback = null;
                return;
            }

            // Does not exists in persistence.  Need to store so ask for name
            SaveCurrentWorkspaceAsPac(_currentPresaveCheckCallback);
        }

        /// <summary>
        /// Saves under the workspace's current name. The dirty flag is cleared as soon as the call
        /// returns; because PersistCurrentWorkspace is async void, that happens at its first await,
        /// before the service save finishes.
        /// </summary>
        public void SaveCurrentWorkspace()
        {
            PersistCurrentWorkspace(CurrentWorkspace.Name);

            CurrentWorkspace.WorkspaceDirty = false;

        }
        /// <summary>
        /// A null id becomes 0 before persisting under the given name.
        /// </summary>
        public void SaveCurrentWorkspaceAs(string name, long? id=null)
        {
            CurrentWorkspace.DatabaseId = id??0;
            PersistCurrentWorkspace(name);
            CurrentWorkspace.WorkspaceDirty = false;
        }

        /// <summary>
        /// The callback is kept in _workspaceAsFollowOn so it outlives this call until the name is
        /// answered in CompleteSaveWorkspaceAs.
        /// </summary>
        private void SaveCurrentWorkspaceAsPac(OnPreActionCompleteCallback followOn)
        {
            _workspaceAsFollowOn = null;
            _workspaceAsFollowOn = followOn;
            SimpleParameterUi.RequestString(SaveWsAsHeader, SaveWsAsPrompt, "", CompleteSaveWorkspaceAs);
        }
        /// <summary>
        /// OK with a blank or taken name asks again, with the reason as the prompt, and keeps the
        /// follow-on waiting. OK with a new name persists it and the follow-on runs with false;
        /// any other button persists nothing and the follow-on runs with true, to abort. Either
        /// way it is then cleared.
        /// </summary>
        internal void CompleteSaveWorkspaceAs(MessageBoxResult buttonPressed, string resultString)
        {
            String message = "";
            bool doAgain = false;

            if (buttonPressed == MessageBoxResult.OK)
            {
                if (string.IsNullOrWhiteSpace(resultString))
                {
                    // Entered an empty name - not allowed
                    message = "Name cannot be empty.  Please enter a name for this workspace";
                    doAgain = true;
                }

                // Checking to see whether a layout of the same name exists already.  If so, can't save
                var wsService = ServiceLocator.Current.GetInstance<IWorkspaceManager>() as WorkspaceManagerDefaultImpl;
                if (wsService == null)
                    throw new Exception("Workspace manager failed to load.");

                // The lookup runs even for a blank name. A taken name replaces the empty-name
                // message, so the last failing check sets the prompt.
                var existing = wsService.GetWorkspaceSummaryByName(resultString);
                if (existing != null)
                {
                    // Already exists - cannot save.
                    message = "This name is already in use.  Please enter a name for this workspace";
                    doAgain = true;
                }

                if (doAgain)
                {
                    SimpleParameterUi.RequestString(SaveWsAsHeader, message, "", CompleteSaveWorkspaceAs);
                    return;
                }
                else
                {
                    PersistCurrentWorkspace(resultString);
                }
            }

            // Direct calls that set no follow-on end here.
            if (_workspaceAsFollowOn == null)
                return;

            _workspaceAsFollowOn.Invoke(buttonPressed != MessageBoxResult.OK);
            _workspaceAsFollowOn = null;
        }
        #endregion
        /// <summary>
        /// Builds a serializable copy named wsName, awaits the service save, keeps the saved
        /// record's id (so later saves update it), lets the workspace update itself, then
        /// refreshes the server list. Any failure is rethrown with a "Failed to
        /// save workspace" prefix. A null current workspace does nothing, and the list is not
        /// refreshed.
        /// </summary>
        public async void PersistCurrentWorkspace(string wsName)
        {
            try
            {
                if (CurrentWorkspace == null)
                    return;

                var serial = CurrentWorkspace.GetSerializableInstance(wsName);

                CurrentWorkspace.DatabaseId = (await EcoConnectWorkspaceService.SaveWorkspace(serial)).Id;
                CurrentWorkspace.HandlePostPersistUpdate();
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to save workspace: " + ex.Message);
            }

            // Reached only after a successful save, so the refreshed list includes the new or
            // updated layout.
            UpdateAvailableWorkspaces();

        }

        // refresh the local collection of server-saved workspaces
        private void UpdateAvailableWorkspaces()
        {
            // Rebuilds the layouts model through the concrete manager; this is silently skipped
            // when another implementation is registered.
            var ws = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            var wsImpl = ws as WorkspaceManagerDefaultImpl;
            if (wsImpl == null)
                return;

            wsImpl.InitialiseLayoutsModel();
        }

        #region  Create new workspace methods

        public void CreateNewWorkspace()
        {
            // Asks before replacing the workspace; CompleteOpenNewWorkspace runs once the check
            // finishes.
            CompletePreActionSaveCheck(CompleteOpenNewWorkspace, true);
        }

        private void CompleteOpenNewWorkspace(bool mustAbort)
        {
            if (mustAbort)
                return;
            // The model is cleared before the initialiser runs so the new layout starts empty. It
            // is then marked dirty, so this unsaved workspace triggers the save prompt on the next
            // switch or close.
            _currentWorkspace.ClearModel(); // initialisation components will reset
            INewWorkspaceInitialiser initialiser = new DefaultNewWorkspaceInitialiser();
            initialiser.InitialiseWorkspace(_currentWorkspace);

            _currentWorkspace.WorkspaceIsActive = true;
            _currentWorkspace.WorkspaceDirty = true;

            // Get user preferences if we have them and apply the default theme
            var userPrefs = ServiceLocator.Current.GetInstance<IUserPrefsService>() as DefaultUserPrefsService;
            // "Metro" is used when the preferences service is not the default implementation.
            _currentWorkspace.CurrentWorkspaceThemeName = (userPrefs != null ? userPrefs.DefaultWkspcThemeName : "Metro");
        }
        #endregion
        #region Open workspace methods

        public void OpenWorkspace()
        {
            CompletePreActionSaveCheck(ContinueOpenWorkspace, true);
        }

        /// <summary>
        /// Stops quietly when aborted or when no layouts are stored. Otherwise it lists the layout
        /// descriptions with the first one preselected, and the choice returns in
        /// OnWorkspaceSelectedForOpen.
        /// </summary>
        private void ContinueOpenWorkspace(bool mustAbort)
        {
            if (mustAbort)
                return;

            if (AvailableWorkspaces == null || AvailableWorkspaces.Count == 0)
            {
                return;
            }

            // Let user select from list of available
            var wsNames = AvailableWorkspaces.Select(ws => ws.Description).ToList();
            if (wsNames.Count == 0)
            {
                return;
            }
            SimpleParameterUi.SelectStringFromList(SelectWorkspaceHeader, SelectWorkspacePrompt, wsNames, wsNames[0], OnWorkspaceSelectedForOpen);
        }
        internal void OnWorkspaceSelectedForOpen(MessageBoxResult buttonPressed, string resultString)
        {
            if (buttonPressed == MessageBoxResult.Cancel)
                return;
            
            // Matches by description, so with duplicate descriptions the first wins; no match
            // gives null, which OpenWorkspace ignores.
            var summary = AvailableWorkspaces.FirstOrDefault(p => p.Description.Equals(resultString));
            OpenWorkspace(summary);
        }
        public void OpenWorkspace(long workspaceId)
        {
            // An unknown id yields null, and then nothing is opened.
            var ws = AvailableWorkspaces.FirstOrDefault(w => w.Id == workspaceId);
            OpenWorkspace(ws);
        }
        /// <summary>
        /// The order matters. Preload gives the workspace its data before Deserialize replays the
        /// layout XML, and during that replay each content item goes through HandleCallback;
        /// PostLoad runs once the layout is complete.
        /// </summary>
        public async void OpenWorkspace(WorkspaceHeader summary)
        {
            if (summary == null)
                return;

            var wsInstance = await EcoConnectWorkspaceService.GetWorkspaceById(summary.Id);
            
            SerializableWorkspaceData wsData = GetSerializedWorkspace(wsInstance);
            if (wsData == null)
            {
                ModernDialog.ShowMessage("The workspace \"" + summary.Description + "\" could not be opened.", "Open workspace", MessageBoxButton.OK);
                return;
            }
            CurrentWorkspace.Preload(wsData);

            var layoutSerializer = new XmlLayoutSerializer(_dockingManager);

            // Set a callback to handle the situation where we want to know what
            // content is being loaded.
            layoutSerializer.LayoutSerializationCallback +=
                    (s, e) => { CurrentWorkspace.HandleCallback(s, e); };

            // This line triggers the callback above
            using (var stringReader = new System.IO.StringReader(wsData.LayoutXml))
                layoutSerializer.Deserialize(stringReader);
            CurrentWorkspace.PostLoad();

            CurrentWorkspace.WorkspaceIsActive = true;
            // The opened workspace is marked dirty straight away, so leaving it later asks to save
            // even without edits. DatabaseId comes from the fetched record so later saves target
            // the same layout.
            CurrentWorkspace.WorkspaceDirty = true;
            CurrentWorkspace.DatabaseId = wsInstance.Id;

            var wsService = ServiceLocator.Current.GetInstance<IWorkspaceManager>() as WorkspaceManagerDefaultImpl;
            if (wsService == null)
                throw new Exception("Cannot find workspace manager.");

            // The main menu is enabled once a workspace has loaded.
            wsService.EnableMainMenu(true);
        }

        /// <summary>
        /// Returns null for a null instance, for empty definition data, or for any decoding
        /// failure, since the catch swallows the exception and leaves wsData null; OpenWorkspace
        /// then reports that the workspace could not be opened.
        /// </summary>
        private SerializableWorkspaceData GetSerializedWorkspace(EcoConnect.EcoConnectWorkspaceSvc.Models.Workspace wsInstance)
        {
            SerializableWorkspaceData wsData = null;

            if (wsInstance == null)
                return null;

            try
            {
                var wsDataXml = wsInstance.DefinitionData;

                if (string.IsNullOrEmpty(wsDataXml))
                    throw new Exception("No data retreived for layout ID " + wsInstance.Id + " [name=" + wsInstance.Description + "].");

                // Decode the xml string to get our data objects
                wsData = SerializableWorkspaceData.FromXmlString(wsDataXml);
                
            }
            catch (Exception)
            {
            }

            return wsData;
        }

        #endregion

        #region Close Workspace Methods....
        /// <summary>
        /// The follow-on is stored before the save check so CompleteCloseWorkspace can report to
        /// the caller: true if the user cancelled, false after the close.
        /// </summary>
        public void CloseWorkspace(OnPreActionCompleteCallback followOn)
        {
            _closeWorkspaceFollowOn = followOn;
            CompletePreActionSaveCheck(CompleteCloseWorkspace, true);
        }

        /// <summary>
        /// Resets the workspace the same way a close does, but without a save check, follow-on or
        /// welcome screen.
        /// </summary>
        public void CloseWorkspaceObject()
        {
            _currentWorkspace.ClearModel(); // initialisation components will reset
            _currentWorkspace.WorkspaceIsActive = false;
            _currentWorkspace.WorkspaceDirty = false;
        }
        private void CompleteCloseWorkspace(bool mustAbort)
        {
            if (mustAbort)
            {
                if (_closeWorkspaceFollowOn != null)
                    // If we have a followon, invoke it
                    _closeWorkspaceFollowOn.Invoke(true);
                _closeWorkspaceFollowOn = null;
                return;
            }

            // Clearing the model and dropping both flags leaves the workspace inactive, which also
            // disables the close, save and save-as commands.
            _currentWorkspace.ClearModel(); // initialisation components will reset
            _currentWorkspace.WorkspaceIsActive = false;
            _currentWorkspace.WorkspaceDirty = false;

            if (_closeWorkspaceFollowOn != null)
                // If we have a followon, invoke it
                _closeWorkspaceFollowOn.Invoke(false);
            _closeWorkspaceFollowOn = null;
        }

        /// <summary>
        /// Follow-on used by the close command: after a completed close it shows the welcome screen
        /// again, and after an abort it does nothing.
        /// </summary>
        private void DoCloseWorkspace(bool mustabort)
        {
            if (mustabort)
                return;

            var ws = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            if (ws == null)
                throw new Exception("Cannot find workspace manager.");

            ws.ReshowWelcomeScreen();
        }

        /// <summary>
        /// Discards unsaved changes without asking, resets the workspace and returns to the welcome
        /// screen; a delete of the open workspace uses it.
        /// </summary>
        public void ForceCloseCurrentWorkspace()
        {
            _currentWorkspace.ClearModel(); // initialisation components will reset
            _currentWorkspace.WorkspaceIsActive = false;
            _currentWorkspace.WorkspaceDirty = false;

            var ws = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
            if (ws == null)
                throw new Exception("Cannot find workspace manager.");

            ws.ReshowWelcomeScreen();
        }


        #endregion

        #region Delete workspace methods

        /// <summary>
        /// Returns quietly when no layouts are stored; the chosen name comes back in
        /// OnWorkspaceSelectedForDelete.
        /// </summary>
        private void DeleteWorkspace()
        {
            // Prompt user to select a workspace to delete
            if (AvailableWorkspaces == null || AvailableWorkspaces.Count == 0)
            {
                return;
            }

            // Let user select from list of available
            var wsNames = AvailableWorkspaces.Select(ws => ws.Description).ToList();
            if (wsNames.Count == 0)
            {
                return;
            }
            SimpleParameterUi.SelectStringFromList(DeleteWsHeader, DeleteWsMessage, wsNames, wsNames[0], OnWorkspaceSelectedForDelete);
        }
        internal void OnWorkspaceSelectedForDelete(MessageBoxResult buttonPressed, string resultString)
        {
            if (buttonPressed == MessageBoxResult.Cancel)
                return;

            // The first workspace whose description matches is taken; no match ends the delete
            // silently.
            _currentDeleteWsTarget = AvailableWorkspaces.FirstOrDefault(p => p.Description.Equals(resultString));
            if (_currentDeleteWsTarget == null)
                return;

            var messageString = "Delete workspace " + resultString + "?  Are you sure?";
            // Comparing against the open workspace's DatabaseId adds a warning when the target is
            // the workspace in use.
            if (CurrentWorkspace.DatabaseId == _currentDeleteWsTarget.Id)
                messageString = "Delete workspace " + resultString + "?  This is your current workspace.  Are you sure?";

            SimpleParameterUi.QueryYesNoCancel("Confirm delete", messageString, OnDeleteWsConfirmed);
        }

        /// <summary>
        /// The target is taken and cleared before the result is checked, so it never carries into a
        /// later delete. No or Cancel stops here, and any other answer deletes it on the server,
        /// refreshes the list and closes the workspace if it was the open one.
        /// </summary>
        private async void OnDeleteWsConfirmed(MessageBoxResult result)
        {
            var workspace = _currentDeleteWsTarget;
            _currentDeleteWsTarget = null;

            if ((result == MessageBoxResult.No || result == MessageBoxResult.Cancel || workspace == null))
                return;

            // Worked out before the refresh, while the target id is still in hand.
            var deletingTheActiveWorkspace = CurrentWorkspace.DatabaseId == workspace.Id;

            await EcoConnectWorkspaceService.DeleteWorkspace(workspace.Id);

            // update the workspace list in MWM
            UpdateAvailableWorkspaces();
            
            if (deletingTheActiveWorkspace)
                ForceCloseCurrentWorkspace(); // welcome screen will then appear
        }

        #endregion
        #region Workspace Menu Items

        /// <summary>
        /// Each command is built on first access and then cached; RelayCommand asks the paired Can
        /// method to enable the menu item. Close passes DoCloseWorkspace as its follow-on.
        /// </summary>
        public ICommand CloseWorkspaceCommand
        {
            get
            {
                if (_closeWorkspaceCommand == null)
                    _closeWorkspaceCommand = new RelayCommand<object>(p => this.CloseWorkspace(DoCloseWorkspace), p => this.CanCloseWorkspace());
                
                return _closeWorkspaceCommand;
            }
        }
        /// <summary>
        /// Close is available only while a workspace is active.
        /// </summary>
        public bool CanCloseWorkspace()
        {
            return _currentWorkspace.WorkspaceIsActive;
        }

        public ICommand NewWorkspaceCommand
        {
            get
            {
                if (_newWorkspaceCommand == null)
                    _newWorkspaceCommand = new RelayCommand<object>(p => this.OnNewWorkspace(), p => this.CanNewWorkspace());

                return _newWorkspaceCommand;
            }
        }

        private bool CanNewWorkspace()
        {
            return true;
        }

        private void OnNewWorkspace()
        {
            CreateNewWorkspace();
        }

        public ICommand SaveWorkspaceCommand
        {
            get
            {
                if (_saveWorkspaceCommand == null)
                    _saveWorkspaceCommand = new RelayCommand<object>(p => this.OnSaveWorkspace(),
                                                                          p => this.CanSaveWorkspace());

                return _saveWorkspaceCommand;
            }
        }

        /// <summary>
        /// Save also needs a non-empty name, whereas save-as needs only an active workspace.
        /// </summary>
        public bool CanSaveWorkspace()
        {
            if (_currentWorkspace != null && _currentWorkspace.WorkspaceIsActive
                && !String.IsNullOrEmpty(_currentWorkspace.Name))
                return true;
            else
                return false;
        }

        public void OnSaveWorkspace()
        {
            SaveCurrentWorkspace();
        }

        public ICommand SaveWorkspaceAsCommand
        {
            get
            {
                if (_saveWorkspaceAsCommand == null)
                    _saveWorkspaceAsCommand = new RelayCommand<object>(p => this.OnSaveWorkspaceAs(),
                                                                            p => this.CanSaveWorkspaceAs());

                return _saveWorkspaceAsCommand;
            }
        }

        private bool CanSaveWorkspaceAs()
        {
            if (_currentWorkspace != null && _currentWorkspace.WorkspaceIsActive)
                return true;
            else
                return false;
        }

        private void OnSaveWorkspaceAs()
        {
            // Asks for the name (and whether to overwrite a workspace of that name) before saving.
            PromptUserForWsSaveAs();
        }

        public ICommand OpenWorkspaceCommand
        {
            get
            {
                if (_openWorkspaceCommand == null)
                    _openWorkspaceCommand = new RelayCommand<object>(p => this.OnOpenWorkspace(), p => this.CanOpenWorkspace());

                return _openWorkspaceCommand;
            }
        }

        private bool CanOpenWorkspace()
        {
            // Open and delete are enabled only when at least one stored layout exists.
            if (AvailableWorkspaces != null && AvailableWorkspaces.Count > 0)
                return true;
            else
                return false;
        }

        private void OnOpenWorkspace()
        {
            OpenWorkspace();
        }

        public ICommand DeleteWorkspaceCommand
        {
            get
            {
                if (_deleteWorkspaceCommand == null)
                    _deleteWorkspaceCommand = new RelayCommand<object>(p => this.OnDeleteWorkspace(),
                                                                            p => this.CanDeleteWorkspace());

                return _deleteWorkspaceCommand;
            }
        }

        private bool CanDeleteWorkspace()
        {
            if (AvailableWorkspaces != null && AvailableWorkspaces.Count > 0)
                return true;
            else
                return false;
        }

        private void OnDeleteWorkspace()
        {
            DeleteWorkspace();
        }

        #endregion
    }
}
