/*
 * Holds one workspace's state: the document and tool pane models, the active document, the docking
 * theme and the data object that gets saved. Loading runs Preload to clear the panes and take the
 * saved data. The layout deserializer then calls HandleCallback for each pane to put its saved
 * item into the document or tool collection, and PostLoad restores window bounds, theme and
 * preferences. Saving runs GetSerializableInstance, which first copies window bounds, preferences,
 * theme name, every pane's state and the layout XML into that data object and then wraps it as
 * XML. Any add, remove or clear in either pane collection marks the workspace dirty, and
 * HandlePostPersistUpdate clears that flag.
 */
using AvalonDock.Layout.Serialization;
using AvalonDock.Themes;

using GalaSoft.MvvmLight.Command;

using Microsoft.Practices.ServiceLocation;

using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnectDesktop.Services.UserPreferences;
using Dalveno.EcoConnectDesktop.Workspace.Converter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Dalveno.EcoConnectDesktop.Workspace.Model
{
    public class Workspace : NotifyPropertyChanged
    {
        #region Properties
        

        /// <summary>
        /// Static, so Newfile numbering continues across every Workspace instance in the process.
        /// </summary>
        private static int _nfcount = 1;
        private ManagedContentModel _catalogContentModel;
        private bool _workspaceDirty;
        private Theme _currentWorkspaceTheme;
        private RelayCommand<object> _changeThemeCommand;
        private RelayCommand<object> _closeWindowCommand;
        private string _currentWorkspaceThemeName = "Metro";
        private bool _workspaceIsActive;
        private RelayCommand<object> _newCommand;
        private readonly ObservableCollection<ManagedContentModel> _documentModels = new ObservableCollection<ManagedContentModel>();
        private readonly ObservableCollection<ManagedContentModel> _dockableModels = new ObservableCollection<ManagedContentModel>();
        private ManagedContentModel _activeDocument;

        /// <summary>
        /// The theme name goes through its setter, so CurrentWorkspaceTheme is built here and is
        /// non-null from construction.
        /// </summary>
        internal Workspace(LayoutsManager layoutsManager)
        {
            AppLayoutsManager = layoutsManager;
            CurrentWorkspaceThemeName = "Metro";

            _documentModels.CollectionChanged += DocumentsChanged;
            _dockableModels.CollectionChanged += DocumentsChanged;
        }

        /// <summary>
        /// Fires for every collection change, including the Reset raised by Clear, so ClearModel
        /// and loading also leave the workspace dirty.
        /// </summary>
        private void DocumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            WorkspaceDirty = true;
        }

        public LayoutsManager AppLayoutsManager { get; set; }
        public ObservableCollection<ManagedContentModel> DocumentModels => _documentModels;
        public ObservableCollection<ManagedContentModel> DockableModels => _dockableModels;

        public ManagedContentModel CatalogueContentModel
        {
            get => _catalogContentModel;
            set
            {
                _catalogContentModel = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                OnPropertyChanged(nameof(CatalogueContentModel));
            }
        }

        public bool WorkspaceDirty
        {
            get => _workspaceDirty;
            set
            {
                if (value == _workspaceDirty) return;
                _workspaceDirty = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                OnPropertyChanged(nameof(WorkspaceDirty));
            }
        }

        /// <summary>
        /// Replaces the saved data object only; unlike Preload, the pane collections are not
        /// cleared.
        /// </summary>
        public void NewWorkspace(SerializableWorkspaceData newWsData)
        {
            SerializationData = newWsData;
        }
        /// <summary>
        /// The name is stored and announced before the theme is built. A name FromString rejects,
        /// such as "Blue", or a null name, stays stored, but the caught exception makes the applied
        /// theme Metro.
        /// </summary>
        public string CurrentWorkspaceThemeName {
            get => _currentWorkspaceThemeName;
            set
            {
                _currentWorkspaceThemeName = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                OnPropertyChanged(nameof(CurrentWorkspaceThemeName));
                try
                {
                    CurrentWorkspaceTheme = WorkspaceThemeConverter.FromString(_currentWorkspaceThemeName);
                }
                catch (Exception)
                {
                    CurrentWorkspaceTheme = WorkspaceThemeConverter.FromString(WorkspaceThemeConverter.MetroTheme);
                }

            }
        }

        public Theme CurrentWorkspaceTheme
        {
            get => _currentWorkspaceTheme;
            set
            {
                _currentWorkspaceTheme = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                OnPropertyChanged(nameof(CurrentWorkspaceTheme));
            }
        }

        #region 滙 View / WINDOW CONTROL ELEMENTS

        private static Window GetMainWindow() => Application.Current.MainWindow;

        /// <summary>
        /// Captures the main window's normal (restore) size, top-left position and maximised flag
        /// into the saved data; SerializationData must already be set.
        /// </summary>
        private void UpdateMainWindowProperties()
        {
            var mw = GetMainWindow();
            var bounds = mw.WindowState == WindowState.Maximized ? mw.RestoreBounds : new Rect(mw.Left, mw.Top, mw.ActualWidth, mw.ActualHeight);
            var windowSize = bounds.Size;


            var windowTopLeft = bounds.TopLeft;
            var windowMaximised = mw.WindowState == WindowState.Maximized;
            var newEntry = new MainWindowProperties
            {
                IsMaximised = windowMaximised,
                Size = windowSize,
                TopLeft = windowTopLeft
            };
            SerializationData.MainWindowProperties = newEntry;
        }

        /// <summary>
        /// Position and size are set before the maximised state, so the window keeps those bounds
        /// when it leaves the maximised state. A window saved unmaximised keeps its current state.
        /// </summary>
        private void ApplyMainWindowProperties()
        {
            var mw = GetMainWindow();
            mw.Top = SerializationData.MainWindowProperties.TopLeft.Y;
            mw.Left = SerializationData.MainWindowProperties.TopLeft.X;
            mw.Width = SerializationData.MainWindowProperties.Size.Width;
            mw.Height = SerializationData.MainWindowProperties.Size.Height;
            if (SerializationData.MainWindowProperties.IsMaximised) {
                mw.WindowState = WindowState.Maximized;
            }
        }
        #endregion

        #region 滙 Persistence
        private SerializableWorkspaceData SerializationData { get; set; }
        /// <summary>
        /// Reads 0 when no data is loaded, which ExistsInPersistence treats as never saved; the
        /// setter needs SerializationData to be set.
        /// </summary>
        public long DatabaseId {
            get => SerializationData?.DatabaseId ?? 0;

            set => SerializationData.DatabaseId = value;
        }

        public string GlobalId => SerializationData?.WorkspaceId ?? "";
        public string Name {
            get => SerializationData?.Name ?? "";
            set => SerializationData.Name = value;
        }

        public bool ExistsInPersistence => DatabaseId != 0;

        /// <summary>
        /// PreSaveWorkspace runs first, so the returned record carries the current window, theme,
        /// pane and layout state as XML. A null newName keeps the current name. The dirty flag is
        /// left set; HandlePostPersistUpdate clears it.
        /// </summary>
        public Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models.Workspace GetSerializableInstance(string newName) {
            PreSaveWorkspace(newName);
            return new Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models.Workspace {
                Id = DatabaseId,
                Description = SerializationData.Name,
                DefinitionData = SerializableWorkspaceData.ToXmlString(SerializationData)
            };
        }

        public void HandlePostPersistUpdate()
        {
            WorkspaceDirty = false;
         }
        private void PreSaveWorkspace(string newName)
        {
            UpdateMainWindowProperties();
            // Preferences are captured only when the registered service is a
            // DefaultUserPrefsService; otherwise EnvironmentPrefs is stored as null.
            var prefSer = ServiceLocator.Current.GetInstance<IUserPrefsService>() as DefaultUserPrefsService;
            SerializationData.EnvironmentPrefs = prefSer?.GetSerializableData();
            
            if (newName != null)
            {
                SerializationData.Name = newName;
            }
            SerializationData.DatabaseId = DatabaseId;            
            SerializationData.SkinName = CurrentWorkspaceThemeName;
            // ReSharper disable once InconsistentNaming
            var c = SerializationData.ContentItems;
            c.Clear();
            foreach (var mcm in this.DocumentModels) {
                mcm.SaveState();
                c.Add(mcm);
            }

            foreach (var mcm in this.DockableModels) {
                mcm.SaveState();
                c.Add(mcm);
            }

            var xml = AppLayoutsManager.GetLayoutXml();
            SerializationData.LayoutXml = xml;
        }
        #endregion

        #region 滙 Theme support
        /// <summary>
        /// Created once on first read and then cached. CanExecute applies the same name check as
        /// OnChangeTheme, so only the six known theme names enable it.
        /// </summary>
        public ICommand ChangeThemeCommand
        {
            get
            {
                return _changeThemeCommand ??
                       (_changeThemeCommand = new RelayCommand<object>(p => { OnChangeTheme(p); },
                           p => { return CanChangeTheme(p); }));
            }
        }

        /// <summary>
        /// Non-string or unknown names are ignored. A valid name rebuilds the theme through the
        /// setter and marks the workspace dirty.
        /// </summary>
        public void OnChangeTheme(object p) {
            if (p is not string themeName) return;
            if (!WorkspaceThemeConverter.IsNameValid(themeName)) return;
            CurrentWorkspaceThemeName = themeName;
            WorkspaceDirty = true;
        }

        private static bool CanChangeTheme(object p) {
            if (p is not string themeName) return false;
            return WorkspaceThemeConverter.IsNameValid(themeName);
        }
        #endregion

        #region 滙 Window Control
        /// <summary>
        /// Enabled only while a document is active; running it passes ActiveDocument to Close.
        /// </summary>
        public ICommand CloseWindowCommand
        {
            get
            {
                return _closeWindowCommand ??
                       (_closeWindowCommand = new RelayCommand<object>(p => { OnCloseWindow(); },
                           p => { return CanCloseWindow(); }));
            }
        }

        private bool CanCloseWindow()
        {
            if (ActiveDocument != null) return true;
            return false;
        }
 
        private void OnCloseWindow()
        {
            Close(ActiveDocument);
        }
        #endregion

        #region 滙 Tab Handling
        public bool WorkspaceIsActive
        {
            get => _workspaceIsActive;
            set
            {
                _workspaceIsActive = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                OnPropertyChanged(nameof(WorkspaceIsActive));

            }
        }
        #endregion

        #endregion

        #region 滙 Loading

        /// <summary>
        /// Every pane model is disposed before the collections are cleared, and the resulting Reset
        /// marks the workspace dirty. The theme name and catalogue model are reset through their
        /// fields, so no notification is raised and CurrentWorkspaceTheme keeps its previous value.
        /// </summary>
        public void ClearModel() {
            DisposeModels(_documentModels);
            DisposeModels(_dockableModels);
            _documentModels.Clear();
            _dockableModels.Clear();
            _currentWorkspaceThemeName = "Metro";
            _catalogContentModel = null;

        }

        private void DisposeModels(ICollection<ManagedContentModel> models) {
            foreach (var mvm in models) {
                mvm?.Dispose();
            }
        }
        /// <summary>
        /// First loading step: clears the current panes, then takes the saved data that
        /// HandleCallback and PostLoad read.
        /// </summary>
        internal void Preload(SerializableWorkspaceData wsData) {
            ClearModel();
            SerializationData = wsData;

        }
        /// <summary>
        /// Called once per pane during layout deserialization, after Preload. A pane is skipped
        /// when it has no ContentId or when no saved item has an equal ContentId. A matching tool
        /// pane goes into DockableModels, and it also becomes the catalogue model when its
        /// ContentClass is "ProductCatalogue". Any other match goes into DocumentModels. The saved
        /// item itself becomes the pane's content.
        /// </summary>
        internal void HandleCallback(object s, LayoutSerializationCallbackEventArgs e) {
            var contentId = e.Model.ContentId;
            if ((contentId == null) || (SerializationData.ContentItems.Count == 0)) return;
            var matches = SerializationData.ContentItems.FirstOrDefault(p => p.ContentId.Equals(contentId));
            if (matches == null) return;
            if (matches.IsDockable) 
            {
                _dockableModels.Add(matches);
                if (matches.ContentClass.Equals("ProductCatalogue")) {
                    _catalogContentModel = matches;
                }
            }
            else _documentModels.Add(matches);
            
            e.Content = matches;
        }

        

        /// <summary>
        /// Final loading step, run after layout deserialization. Restores window bounds and applies
        /// the saved theme name, where an unknown name falls back to Metro. Saved preferences are
        /// passed on only when the preferences service is a DefaultUserPrefsService. The workspace
        /// is left marked dirty.
        /// </summary>
        public void PostLoad()
        {
            ApplyMainWindowProperties();
            CurrentWorkspaceThemeName = SerializationData.SkinName;
            // update the environment preferences
            var prf = SerializationData.EnvironmentPrefs;
            var prefSer = ServiceLocator.Current.GetInstance<IUserPrefsService>() as DefaultUserPrefsService;
            if (prefSer != null) {
                prefSer.UpdateLocalPrefs(prf);
            }
            WorkspaceDirty = true;
        }

        #endregion

        #region 滙 New document

        public ICommand NewCommand {
            get {
                return _newCommand
                       ?? (_newCommand = new RelayCommand<object>(OnNew, CanNew));
            }
        }

        private bool CanNew(object parameter) {
            return true;
        }

        /// <summary>
        /// Adds a document pane whose ContentId is a fresh GUID and whose description is that ID, a
        /// line break and the name. The backing field is set directly, so the pane becomes
        /// ActiveDocument without notification or ActiveDocumentChanged, whatever isActiveDocument
        /// says.
        /// </summary>
        public void CreateTempNew(string prodClass, string propInf, string initialName, bool isActiveDocument)
        {
            var contentId = Guid.NewGuid().ToString();
            var newdoc = new ManagedContentModel() {
                Title = initialName,
                IsActive = isActiveDocument,
                ContentClass = prodClass,
                ContentId = contentId,
                ContentState = propInf,
                Description = contentId + "\n" + initialName,
                IsDirty = true,
                IsVisible = true,
                IsSelected = true
            };
            _documentModels.Add(newdoc);
            _activeDocument = newdoc;
        }

        /// <summary>
        /// The first call gives the title "Newfile1" and leaves the counter at 2. As in
        /// CreateTempNew, the active document field is set without notification.
        /// </summary>
        private void OnNew(object parameter) {
            var title = $"Newfile{_nfcount++}";
            var contentId = Guid.NewGuid().ToString();
            var newdoc = new ManagedContentModel() {
                Title = title,
                IsActive = true,
                ContentClass = "Document content",
                ContentId = contentId,
                ContentState = "",
                Description = contentId + "\nSome other info\n" + title,
                IsDirty = true,
                IsVisible = true,
                IsSelected = true
            };
            _documentModels.Add(newdoc);
            _activeDocument = newdoc;
        }

        /// <summary>
        /// Setting the same instance does nothing; a new value raises the property notification
        /// first, then ActiveDocumentChanged.
        /// </summary>
        public ManagedContentModel ActiveDocument {
            get => _activeDocument;
            set {
                if (_activeDocument == value) return;

                _activeDocument = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                OnPropertyChanged(nameof(ActiveDocument));

                ActiveDocumentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ActiveDocumentChanged;

        #endregion

        #region 滙 Rename document

        private RelayCommand<object> _renameCommand;

        public ICommand RenameCommand {
            get {
                return _renameCommand
                       ?? (_renameCommand = new RelayCommand<object>(p => { OnRename(); }, p => { return CanRename(); }));
            }
        }

        /// <summary>
        /// Needs a non-null ActiveDocument; it sets a fixed title and marks the workspace dirty.
        /// </summary>
        private void OnRename() {
            ActiveDocument.Title = "Renamed...";
            WorkspaceDirty = true;
        }

        private bool CanRename() {
            return ActiveDocument != null;
        }

        #endregion
        /// <summary>
        /// Searches document panes before tool panes and returns the first ContentId match, or null
        /// if none matches.
        /// </summary>
        public ManagedContentModel FindContent(string contentId) {
            return _documentModels.FirstOrDefault(p => p.ContentId.Equals(contentId))
                   ?? _dockableModels.FirstOrDefault(p => p.ContentId.Equals(contentId));
        }

        #region 滙 Close document
        /// <summary>
        /// The catalogue pane is only hidden, so it stays in DockableModels, is still saved and
        /// does not mark the workspace dirty. Removing any other tool pane or document marks it
        /// dirty. An item found in neither collection is ignored.
        /// </summary>
        internal void Close(ManagedContentModel fileToClose)
        {
            if (fileToClose == CatalogueContentModel)
            {
                fileToClose.IsVisible = false;
                return;
            }

            if (_dockableModels.Contains(fileToClose))
            {
                _dockableModels.Remove(fileToClose);
                return;
            }

            if (!_documentModels.Contains(fileToClose)) return;
            _documentModels.Remove(fileToClose);

        }
        #endregion
    }
}
