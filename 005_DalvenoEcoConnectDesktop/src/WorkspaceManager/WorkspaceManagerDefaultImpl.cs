/*
 * Coordinates the saved-layout lifecycle for the main window. It owns a LayoutsManager bound to
 * the window's docking manager, and a WorkspacesModel that fetches workspace headers from the
 * workspace service. Each refresh of the model raises SettingsReloaded, which this class turns
 * into IsLayoutsListInitialised and the LayoutsListUpdated event for list views. Opening, closing,
 * logout and exit first ask the LayoutsManager about unsaved changes. They then release the
 * workspace, clear the content area and set menu state on the window. Product views are built
 * through the product action service and added to the current workspace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Model.Layouts;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models;
using Dalveno.EcoConnectDesktop.Services.UserPreferences;
using Dalveno.EcoConnectDesktop.ViewModel;
using Dalveno.EcoConnectDesktop.Workspace;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc;

namespace Dalveno.EcoConnectDesktop.WorkspaceManager
{
    public class WorkspaceManagerDefaultImpl : DependencyObject, IWorkspaceManager
    {
        /// <summary>
        /// Window whose docking manager, content area and menu flags every method here drives; it
        /// is set once in the constructor.
        /// </summary>
        private MainWindow _mainWindow;
        private LayoutsManager _layoutsManager;


        /// <summary>
        /// Null until InitialiseLayoutsModel runs, so GetAvailableWorkspaces and UpdateLayoutsList
        /// require that call first.
        /// </summary>
        private WorkspacesModel _workspacesLookupModel;


        public WorkspaceManagerDefaultImpl(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            // The list counts as unloaded until the first successful refresh reaches
            // WorkspacesLookupModelReloaded.
            IsLayoutsListInitialised = false;

            // The layouts manager exists from construction, so CurrentWorkspace and the close and
            // save commands work before any list has loaded.
            InitialiseLayoutsManager();
        }

        /// <summary>
        /// Forwards window resizes to the layouts manager for the life of this object; this class
        /// never detaches the handler.
        /// </summary>
        private void InitialiseLayoutsManager()
        {
            // create the layouts manager
            _layoutsManager = new LayoutsManager
            {
                DockingManager = _mainWindow.DockManager
            };

            // attach to the main window resize event
            _mainWindow.SizeChanged += _layoutsManager.HandleMainWindowSizeChanged;
        }

        // we don't initialise this at the same time as the manager as it issues a service call
        // so it only gets called when the LayoutsPage is loaded.
        public async void InitialiseLayoutsModel()
        {
            // initialise the workspace model
            _workspacesLookupModel = new WorkspacesModel();

            // hook it up to the layoutsManager so it can publish directly.
            LayoutsManager.WorkspaceModel = _workspacesLookupModel;

            // Subscribing before the refresh makes sure the first SettingsReloaded from
            // RefreshFullList reaches this class; each call builds a new model and attaches the
            // handler to that model only.
            _workspacesLookupModel.SettingsReloaded += WorkspacesLookupModelReloaded;

            // The method is async void, so callers cannot await completion and learn of it only
            // through LayoutsListUpdated.
            await _workspacesLookupModel.RefreshFullList();

        }

        /// <summary>
        /// Returns as soon as the fetch has started; IsLayoutsListInitialised becomes true again,
        /// and LayoutsListUpdated fires, only when WorkspacesLookupModelReloaded sees a valid
        /// model.
        /// </summary>
        public async void UpdateLayoutsList()
        {


            IsLayoutsListInitialised = false; // contents of workspace list is invalidated
            // refetch list
            await _workspacesLookupModel.RefreshFullList();
            // then fires an 'updated' event


        }

        #region IWorkspaceManager Members

        /// <summary>
        /// Raised only after a successful refresh; a failed refresh just leaves
        /// IsLayoutsListInitialised false.
        /// </summary>
        public event EventHandler LayoutsListUpdated;
        public bool IsLayoutsListInitialised { get; private set; }

        #region Get user's available workspaces

        /// <summary>
        /// Projects the headers of the last successful fetch into summaries, one per header in
        /// service order. The Guid text and LayoutId both come from the header's Id, and
        /// CreatedByUser is null when the header has no creator.
        /// </summary>
        public List<WorkspaceSummary> GetAvailableWorkspaces()
        {
            List<WorkspaceSummary> summaries = new List<WorkspaceSummary>();
            foreach(WorkspaceHeader workspaceHeader in _workspacesLookupModel.AllWorkspaces)
            {
                    var summary = new WorkspaceSummary
                    {
                      Guid = workspaceHeader.Id.ToString(),  //e.g. rely on the API to return a valid guid
                      LayoutId = workspaceHeader.Id,
                      Name = workspaceHeader.Description,
                      LastUpdateUtc = workspaceHeader.LastModifiedDate,
                      CreatedByUser = workspaceHeader.CreatedBy != null ? workspaceHeader.CreatedBy.UserName : null
                    };
                    summaries.Add(summary);
            }
            return summaries;
        }

        #endregion


        #region Workspace list, open, and logout related
        /// <summary>
        /// Any response other than Aborted goes ahead, so declining to save still logs out. The
        /// workspace is released through CompleteClose before preferences are reloaded and the
        /// window is told to log out.
        /// </summary>
        public async void Logout()
        {
            //Check for unsaved workspace changes
            var userResp = _layoutsManager.PromptUserForWsSave();

            if (userResp.Equals(LayoutsManager.SaveCheckResponse.Aborted))
                return;

            // The menu stays disabled through the awaited preference reload and the window logout.
            EnableMainMenu(false);

            CompleteClose();

            // Reload user prefs, since they may be partially loaded from authentication and not updated yet
            var defaultUserPrefs = ServiceLocator.Current.GetInstance<IUserPrefsService>() as DefaultUserPrefsService;

            if (defaultUserPrefs != null)
            {
                await defaultUserPrefs.LoadSettings();
            }

            IsLayoutsListInitialised = false; // contents of workspace list is invalidated
            _mainWindow.Logout();
        }


        /// <summary>
        /// The menu is disabled only while CreateNewWorkspace runs synchronously, then enabled
        /// again.
        /// </summary>
        public void OpenNewLayout()
        {
            ShowLayoutsPane();
            EnableMainMenu(false);
            _layoutsManager.CreateNewWorkspace();
            EnableMainMenu(true);
        }



        /// <summary>
        /// Both paths clear the content page, make sure the dock manager is set up and enable the
        /// menu; only the first path calls OpenWorkspace directly.
        /// </summary>
        public void OpenLayoutById(long id)
        {

            // This is where the 'space' would get pushed into the main window!
            if (LayoutsManager.DockingManager != null)
            {
                CloseToolView();
                ShowLayoutsPane();
                EnableMainMenu(true);
                _layoutsManager.OpenWorkspace(id);

            }
            else
            {
                // HACK !!!! there's no existing DockingManager, so activation of a workspace is being done on the welcome screen -
                // i.e. before the Layouts page is shown.
                // To address, get access to the Layouts page view model in code and set
                // the workspace id to open (it would normally get set in XAML via databinding).
                // Then, wait for the Layout page to load and it will execute the workspace activation.
                var viewModelLocator = ServiceLocator.Current.GetInstance<ViewModelLocator>();
                // Throws when no locator is registered, since there is then nowhere to park the
                // requested id.
                if (viewModelLocator == null)
                    throw new Exception("Error loading view model.");
                var layoutPageVm = viewModelLocator.LayoutPage;

                // Both values are set before ShowLayoutsPane so they are in place when the page
                // loads; LayoutPageViewModel.Cleanup resets them to false and 0.
                layoutPageVm.RequireDeserialization = true;
                layoutPageVm.RequestedLayoutId = id;

                CloseToolView();
                ShowLayoutsPane();
                EnableMainMenu(true);

            }
        }

        #endregion

        /// <summary>
        /// Show the 'welcome screen' - the first page users who are logged-in see after the
        /// login screen, which gives them an option to choose a layout or create a new one.
        /// It also allows them to pick another option, which is tools only (so exit the app)
        /// or to logout - which returns the app to the login screen to log-in as a new user.
        /// </summary>
        public void ReshowWelcomeScreen()
        {
            _mainWindow.ShowWelcomeScreen();

        }

        /// <summary>
        /// Clears content from the main window content area.
        /// </summary>
        public void CloseToolView()
        {
            _mainWindow.ContentSource = null;
        }


        /// <summary>
        /// Used to show/hide the actual DalvenoMainMenu - called from 'subordinate' classes/views.
        /// An example is where a modal window is needed to collect user input for some options
        /// prior to processing a command.
        /// 'Activating' the other view behaviour.
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetMainMenuVisibility(bool isEnabled)
        {
            _mainWindow.EnableMainMenu(isEnabled);
        }

        /// <summary>
        /// Returns null for a workspace that is inactive or has never been saved, so callers treat
        /// an unsaved new layout as having no name.
        /// </summary>
        public string GetCurrentWorkspaceName()
        {
            if (CurrentWorkspace != null && CurrentWorkspace.WorkspaceIsActive && CurrentWorkspace.ExistsInPersistence)
                return CurrentWorkspace.Name;
            else
                return null;

        }

        /// <summary>
        /// Null or empty input returns null without reading the list.
        /// </summary>
        public WorkspaceSummary GetWorkspaceSummaryByName(string workspaceName)
        {
            if (string.IsNullOrEmpty(workspaceName))
            {
                return null;
            }

            // Matches ignoring case and surrounding spaces, e.g. ' coastal ' finds 'Coastal'; when
            // names are duplicated, the first in service order wins.
            return GetAvailableWorkspaces().FirstOrDefault(w => w.Name.ToUpper().Trim().Equals(workspaceName.ToUpper().Trim()));
        }


        /// <summary>
        /// A new Layout can be saved if there is an active one that is unsaved
        /// </summary>
        /// <returns></returns>
        public bool CanSaveWorkspace()
        {
            return LayoutsManager.CanSaveWorkspace();
        }

        /// <summary>
        /// UpdateLayoutsList is async void, so the refresh has only started when this returns; the
        /// returned string is the same on every call.
        /// </summary>
        public String SaveWorkspaceAs(string name, long? id)
        {
            LayoutsManager.SaveCurrentWorkspaceAs(name, id);
            UpdateLayoutsList();
            return "OK";
        }

        #endregion


        /// <summary>
        /// Check for any unsaved notes before attempting shut down!
        /// Then, call _layoutsManager.CloseWorkspaceObject() (properly release workspace object)
        /// and then ReshowWelcomeScreen.
        /// </summary>
        public async void CloseCurrentWorkspace()
        {
            //Check for unsaved workspace changes
            var userResp = _layoutsManager.PromptUserForWsSave();

            // As in Logout, any answer other than Aborted goes on to close, then preferences are
            // reloaded before the welcome screen returns.
            if (userResp.Equals(LayoutsManager.SaveCheckResponse.Aborted))
                return;



            CompleteClose();


            // Reload user prefs, since they may be partially loaded from authentication and not updated yet
            var defaultUserPrefs = ServiceLocator.Current.GetInstance<IUserPrefsService>() as DefaultUserPrefsService;

            if (defaultUserPrefs != null)
            {
                await defaultUserPrefs.LoadSettings();
            }

            ReshowWelcomeScreen();
        }

        public Dalveno.EcoConnectDesktop.Workspace.Model.Workspace CurrentWorkspace => _layoutsManager.CurrentWorkspace;

        public LayoutsManager LayoutsManager => _layoutsManager;

        /// <summary>
        /// Throws rather than returning null when the locator or its Main view model is missing.
        /// </summary>
        internal MainViewModel GetMainWindowModel()
        {
            var locator = ServiceLocator.Current.GetInstance<ViewModelLocator>();

            if (locator != null && locator.Main != null)
                return locator.Main;
            else
                throw new Exception("Error locating main window model.");

        }

        /// <summary>
        /// Logic - Can Execute is based on active layout object and whether it has pending Notes to save (not saved)
        /// </summary>
        public bool CanExecuteClose(object placeholder)
        {
            return _layoutsManager.CanCloseWorkspace();
        }
        public void ExecuteClose(object placeholder)
        {
            // Unlike Logout and CloseCurrentWorkspace, this closes only on Completed, so every
            // other response leaves the workspace open.
            var userResp = _layoutsManager.PromptUserForWsSave();
            if (userResp.Equals(LayoutsManager.SaveCheckResponse.Completed))
            {
                CompleteClose();
            }
        }
        public void CompleteClose()
        {
            // The workspace is released before the UI flags and content are reset; afterwards the
            // menu is disabled and the content area empty, and callers decide what shows next.
            _layoutsManager.CloseWorkspaceObject();


            _mainWindow.IsWsActiveUiVisible = false;
            _mainWindow.EnableMainMenu(false);


            CloseToolView();
        }

        // Logic - Exit always possible;
        public bool CanExecuteExitApp()
        {
            return true;
        }
        public void ExecuteExitApp()
        {
            // Passes CompleteExitApp as the callback; shutdown happens only when that callback
            // receives mustAbort false.
            _layoutsManager.CloseWorkspace(CompleteExitApp);
        }
        public void CompleteExitApp(bool mustAbort)
        {
            // A true mustAbort keeps the application running.
            if (mustAbort)
                return;

            Application.Current.Shutdown();
        }

        private void WorkspacesLookupModelReloaded(object sender, EventArgs e)
        {
            // SettingsReloaded fires after both success and failure, so validity is checked here;
            // LayoutsListUpdated subscribers are notified only on success.
            if (_workspacesLookupModel.IsValid)
            {
                IsLayoutsListInitialised = true;
                InvokeLayoutsListUpdated();
            }
            else
            {
                IsLayoutsListInitialised = false;
            }

        }

        /// <summary>
        /// Notify the subscriber(s) that the Layouts List has been updated
        /// </summary>
        private void InvokeLayoutsListUpdated()
        {
            // The delegate is null when nobody has subscribed, hence the check before invoking.
            if (LayoutsListUpdated != null)
                LayoutsListUpdated(this, new EventArgs());
        }


        public void EnableMainMenu(bool enable)
        {
            _mainWindow.EnableMainMenu(enable);
        }


        /// <summary>
        /// Makes sure the window's docking manager is set up, then drops any page shown in the
        /// content area.
        /// </summary>
        private void ShowLayoutsPane()
        {
            // if we never completed the docking window initialisation
            _mainWindow.InitDockManager();

            _mainWindow.ContentSource = null;
        }

        #region Product View

        /// <summary>
        /// Looks up the viewer module registered for the content class and lets it build the viewer
        /// from the serialized state; throws if the action service is not registered.
        /// </summary>
        public IProductViewer BuildProductView(string contentClass, string contentState)
        {
            var actionService = ServiceLocator.Current.GetInstance<IProductActionService>();
            if (actionService == null)
                throw new Exception("Cannot find action service.");

            var viewerationModule = actionService.GetViewerModuleForClass(contentClass);

            return viewerationModule.BuildView(contentClass, contentState);
        }

        public void OpenNewProductView(string contentClass, string contentState, string initialName, bool isActiveDocument)
        {
            try
            {
                CurrentWorkspace.CreateTempNew(contentClass, contentState, initialName, isActiveDocument);
            }
            catch (Exception e)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error occurs when opening product view:");
            }
        }
        
        #endregion

        /// <summary>
        /// Delete Workspace from database
        /// returns true if deleted
        /// false if not
        /// called from workspace list
        /// </summary>
        public async Task<bool> DeleteWorkspace(long workspaceId)
        {
            // If the open workspace is the one being deleted, it is detached first: id 0, blank
            // name and marked dirty, so it is no longer tied to the removed record. This happens
            // before the service call, so it holds even when the delete fails.
            if (CurrentWorkspace != null && CurrentWorkspace.DatabaseId == workspaceId)
            {
                CurrentWorkspace.DatabaseId = 0;
                CurrentWorkspace.Name = "";
                CurrentWorkspace.WorkspaceDirty = true;
            }
            try
            {
                // Any service failure yields false instead of an exception.
                await EcoConnectWorkspaceService.DeleteWorkspace(workspaceId);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }

        }

                
        /// <summary>
        /// Loads the workspace top frame page into the content area and disables the main menu.
        /// </summary>
        private void ShowWorkspaceTopFrame()
        {
            _mainWindow.ContentSource = new Uri("/Pages/ToolbarPages/WorkspaceTopFrame.xaml", UriKind.Relative);
            _mainWindow.EnableMainMenu(false);
        }

        /// <summary>
        /// Needs an active current workspace and a docking manager; either one alone does not count as
        /// open.
        /// </summary>
        private bool IsWorkspaceOpen()
        {
            if (CurrentWorkspace != null && CurrentWorkspace.WorkspaceIsActive && _layoutsManager?.DockingManager != null)
            {

                return true;

            }

            return false;
        }

        /// <summary>
        /// Counts the items in the docking manager's DocumentsSource by enumerating it. A missing
        /// manager, a missing source or an enumeration error all give 0.
        /// </summary>
        private int GetOpenProductWindowCount()
        {
            if (_layoutsManager?.DockingManager == null)
            {
                return 0;
            }
            
            if (_layoutsManager.DockingManager.DocumentsSource == null)
            {
                return 0;
            }
            
            var count = 0;
            
            try
            {
                var documents = _layoutsManager.DockingManager.DocumentsSource;
                
                count += documents.Cast<object>().Count();
            }
            catch (Exception e)
            {
                // Do nothing
            }

            return count;
        }

        
        /// <summary>
        /// When a tool closes while a workspace is open with no product documents left, the top
        /// frame page is shown. Errors are logged through the logging service, when one is
        /// registered, and are not rethrown.
        /// </summary>
        public void ToolsClosed()
        {
            try
            {
                if (IsWorkspaceOpen())
                {
                    if (GetOpenProductWindowCount() == 0)
                    {
                        ShowWorkspaceTopFrame();
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error occurs when closing tools:");
            }
        }
    }



}
