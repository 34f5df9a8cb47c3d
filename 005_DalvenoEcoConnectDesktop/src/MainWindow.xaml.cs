/*
 * Hosts the application's main window and drives its lifecycle. At construction it starts the root
 * services, binds the main view model and shows the login page; once the window has loaded, it
 * compares the running assembly version with server version info and may download, unpack and run
 * an MSI update. A completed login moves through a loading page, post-login service and web-module
 * setup, and preference application, then reaches the welcome page, which also starts a repeating
 * health-check timer. That timer, network-address changes and broken-connection notices all update
 * IsDbConnected, while Logout clears post-login state and returns to login. The template's account
 * button opens a popup whose logout or change-password choice is acted on when it closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using EcoConnectImageSvc;
using EcoConnectProductSvc;
using EcoConnectUserSvc;
using EcoConnectUserSvc.Models;
using FirstFloor.ModernUI.Presentation;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnectDesktop;
using Dalveno.EcoConnectDesktop.Initialiser;
using Dalveno.EcoConnectDesktop.Pages;
using Dalveno.EcoConnectDesktop.ViewModel;
using Dalveno.EcoConnectDesktop.Windows;

using Prism.Modularity;

namespace Dalveno.EcoConnectDesktop;

/// <summary>
/// Interaction logic for MainWindow.xaml.
/// </summary>
public partial class MainWindow : Ec3MainWindow
{
    /// <summary>
    /// Add all the initialisation needed to start services up
    /// </summary>
    private readonly RootServiceInitialiser _serviceInitializer;

    /// <summary>
    /// Set true by ShowWelcomeScreen and false at construction and on logout; SetNextCheckingEvent
    /// creates the health-check timer only while it is true.
    /// </summary>
    private bool _connectionChecking;

    /// <summary>
    /// Health-check timer, created once by SetNextCheckingEvent; ShowWelcomeScreen skips creating
    /// another when one exists, so later logins reuse it.
    /// </summary>
    private DispatcherTimer _timer;

    public AvalonDock.DockingManager DockManager { get; set; }

    private Button _accountBtn;

    /// <summary>
    /// Template part named WorkspaceFrame; it stays null if the template lacks it, and
    /// InitDockManager then does nothing.
    /// </summary>
    private Grid _workspaceFrame;

    /// <summary>
    /// Guards InitDockManager against adding the layout page twice; HideDockManager clears it so
    /// the page can be added again.
    /// </summary>
    private bool _dockManagerInitialised;

    /// <summary>
    /// Single layout page, created lazily and reused across every hide and show cycle.
    /// </summary>
    private LayoutHomePage _lhp;

    /// <summary>
    /// Account panel from the most recent button click; AccountPopup_Closed reads its logout and
    /// change-password flags.
    /// </summary>
    private AccountWindow _accWnd;

    public MainWindow()
    {
        InitializeComponent();
        AppearanceManager.Current.AccentColor = Color.FromRgb(51, 153, 255);
        this._serviceInitializer = new RootServiceInitialiser(this);
        // Captured here because the constructor runs on the UI thread, so work the initialiser
        // schedules on it runs on the dispatcher.
        var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        this._serviceInitializer.InitialiseServices(uiScheduler);

        ViewModelLocator viewModelLocator = ServiceLocator.Current.GetInstance<ViewModelLocator>();
        DataContext = viewModelLocator.Main;
        // Shown before Loaded fires, so the login page is already up while OnInitialLoad awaits
        // the server's version info.
        ShowLogin();

        // Closing the main window ends the whole application, including any other open windows.
        this.Closing += (s, e) => System.Windows.Application.Current.Shutdown();

        this.Loaded += this.OnInitialLoad;
        IsDbConnected = false;
        _connectionChecking = false;
        // A broken server connection marks the database disconnected at once, without waiting for
        // the next timer tick.
        MintakaServerClient.ConnectionBrokenNotify += (o, e) =>
        {
            IsDbConnected = false;
        };
        NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChanged);

    }

    private async void OnInitialLoad(object sender, RoutedEventArgs e)
    {
        // An event handler, hence async void; failures inside the version lookup are caught and
        // logged in CheckVersions.
        await CheckVersions();
    }

    private async Task CheckVersions()
    {
        var currentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        var logging = ServiceLocator.Current.GetInstance<ILoggingService>();
        logging.LogInfo($"Current Version: {currentVersion}");

        try
        {
            var versionInfo = await EcoConnectHealthCheckService.GetVersionInfo();
            var websiteUrl = System.Configuration.ConfigurationManager.AppSettings["DownloadWebsite"];
            if (versionInfo is not null)
            {
                // A true result means the running version is below the required minimum. The user
                // must then either update or quit, and the app shuts down in both cases, even when
                // InstallNewVersion returns early without installing.
                if (versionInfo.IsMinimumVersionRequired(currentVersion))
                {
                    logging.LogInfo("Minimum required version is not met.");
                    // proceed is true only when No is pressed, which exits straight away; Yes
                    // falls through to the install.
                    var proceed = MessageBox.Show($"Please update to the latest version to continue. Click Yes to download the latest version from {websiteUrl}, No to exit the application.", "Update Required", MessageBoxButton.YesNo).Equals(MessageBoxResult.No);
                    if (proceed)
                    {
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                    await InstallNewVersion(versionInfo);
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                else if (versionInfo.IsNewVersionAvailable(currentVersion))
                {
                    logging.LogInfo("A new version is available!");
                    var install = MessageBox.Show($"A new version is available! Click Yes to download the latest version from {websiteUrl}, No to continue using the current version.", "Update Available", MessageBoxButton.YesNo).Equals(MessageBoxResult.Yes);
                    if (install)
                    {
                        await InstallNewVersion(versionInfo);
                    }
                }
            }
        }
        catch (Exception ex)
        {

            logging.LogException(ex, "Error checking latest version info.");
        }
    }

    private async Task InstallNewVersion(VersionInfo versionInfo)
    {
        // The wait cursor covers download and extraction; the early returns and the finally block
        // each reset it.
        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        var fileLocation = System.Configuration.ConfigurationManager.AppSettings["DownloadLink"];
        // A missing DownloadLink setting skips the update without any message.
        if (fileLocation is null || versionInfo is null)
        {
            Mouse.OverrideCursor = null;
            return;
        }

        var themeindex = System.Configuration.ConfigurationManager.AppSettings["ThemeIndex"];
        if (themeindex is null)
        {
            Mouse.OverrideCursor = null;
            return;
        }
        // ThemeIndex must be an integer string: 0 selects the Fwsys package, and any other value
        // selects the plain x64 package.
        var theme = int.Parse(themeindex);

        // The URL is the DownloadLink prefix, then the latest version's string form, then the
        // package suffix. For example, ThemeIndex 0 yields prefix + version + "_Fwsys_x64.zip".
        var fileName = fileLocation + versionInfo.LatestVersion.ToString();

        var installerUrl = theme == 0 ? $"{fileName}_Fwsys_x64.zip" : $"{fileName}_x64.zip";
        // A fixed folder under the user's temp path, so every update attempt uses the same zip and
        // extraction locations.
        var tempDir = Path.Combine(Path.GetTempPath(), "ECDUpdate");
        var zipPath = Path.Combine(tempDir, "EcoConnectDesktop_Update.zip");

        try
        {

            if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);

            await EcoConnectHealthCheckService.DownloadZipFileAsync(installerUrl, zipPath);

            var extractPath = Path.Combine(tempDir, "Extracted");
            // ExtractToDirectory without an overwrite flag throws when files already exist, so
            // leftovers from an earlier attempt are removed first.
            if (Directory.Exists(extractPath)) Directory.Delete(extractPath, true);
            System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, extractPath);

            // Only the first MSI found anywhere under the extracted tree is run.
            var msiPath = Directory.GetFiles(extractPath, "*.msi", SearchOption.AllDirectories).FirstOrDefault();

            if (msiPath is null)
            {
                MessageBox.Show("MSI installer not found in the update package.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Shell execution lets the .msi open through its file association instead of being
            // started as an executable.
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = msiPath,
                UseShellExecute = true
            };

            var process = new System.Diagnostics.Process { StartInfo = psi };
            process.Start();
            // Waits for the installer to exit before deleting the temp folder and quitting, so the
            // files are not removed while the installer uses them.
            await process.WaitForExitAsync();

            // Cleanup temp files
            Directory.Delete(tempDir, true);

            System.Windows.Application.Current.Shutdown();
        }
        catch (Exception ex)
        {
            // Any download, extraction or launch failure is only logged, and the app keeps
            // running.
            ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, "Error launching download website and installation.");
        }
        finally
        {
            Mouse.OverrideCursor = null;
        }
    }

    /// <summary>
    /// Template parts exist only after the template is applied, so the frame and account button are
    /// looked up here. The workspace manager check runs first and throws unless the default
    /// implementation is registered.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        IWorkspaceManager mgr = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
        if (!(mgr is WorkspaceManager.WorkspaceManagerDefaultImpl))
            throw new Exception("Cannot find workspace manager.");

        _workspaceFrame = this.GetTemplateChild("WorkspaceFrame") as Grid;
        _accountBtn = this.GetTemplateChild("AccountBtn") as Button;

        if (_accountBtn is not null)
            _accountBtn.Click += OnAccountBtnClick;
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        var source = PresentationSource.FromVisual(this) as HwndSource;
        // The hook receives raw window messages before WPF processes them.
        source?.AddHook(HookProc);
    }

    /// <summary>
    /// For WM_NCHITTEST, tests whether lparam fits in an Int32. When the conversion overflows on a
    /// pointer-sized value outside that range, the message is marked handled so WPF does not
    /// process it. All other messages pass through with handled left false.
    /// </summary>
    IntPtr HookProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
    {
        const int WM_NCHITTEST = 0x0084;
        if (msg == WM_NCHITTEST)
        {
            try
            {
                var i = lparam.ToInt32();
            }
            catch (OverflowException ex)
            {
                handled = true;
            }
        }
        return IntPtr.Zero;
    }

    public void InitDockManager()
    {
        // Does nothing before the template supplies the frame, or when the page is already shown.
        if (_workspaceFrame is null || _dockManagerInitialised) return;
        if (_lhp is null)
            _lhp = new LayoutHomePage();
        _workspaceFrame.Children.Add(_lhp);
        _dockManagerInitialised = true;
    }

    public void HideDockManager()
    {
        _dockManagerInitialised = false;
        _workspaceFrame.Children.Remove(_lhp);
    }

    private void OnAccountBtnClick(object sender, RoutedEventArgs e)
    {
        // A fresh popup and account panel are built on every click, with the popup anchored below
        // the account button.
        var popup = new Popup()
        {
            PlacementTarget = _accountBtn,
            Placement = PlacementMode.Bottom,
            PopupAnimation = PopupAnimation.Scroll,
            IsOpen = false
        };
        var username = "(Unknown)";
        var cm = ServiceLocator.Current.GetInstance<ICredentialManager>();
        // Falls back to (Unknown) when no credential manager is registered.
        if (cm is not null)
            username = cm.Username;

        _accWnd = new AccountWindow()
        {
            Username = username
        };
        popup.Child = _accWnd;
        popup.Closed += AccountPopup_Closed;
        popup.IsOpen = true;
        // With StaysOpen false, a click outside closes the popup, which raises Closed.
        popup.StaysOpen = false;
    }

    /// <summary>
    /// Acts on the choices made in the latest account panel once its popup closes. Both flags are
    /// checked independently, so a logout and a password change can each run.
    /// </summary>
    private void AccountPopup_Closed(object sender, EventArgs e)
    {
        if (_accWnd.LogoutCLicked)
        {
            WorkspaceManager.WorkspaceManagerDefaultImpl? mgr = ServiceLocator.Current.GetInstance<IWorkspaceManager>() as WorkspaceManager.WorkspaceManagerDefaultImpl;
            // Throws unless the registered manager is the default implementation, since Logout is
            // called on that concrete type.
            if (mgr is null) throw new Exception("Cannot find workspace manager.");
            mgr.Logout();
        }
        //user changing password?
        if (_accWnd.ChangePasswordClicked)
        {
            ServiceLocator.Current.GetInstance<ICredentialManager>().ChangeUserPassword();
        }
    }

    /// <summary>
    /// Subscribes to the login view model's completion before navigating, so finishing the login
    /// page triggers OnLoginComplete.
    /// </summary>
    private void ShowLogin()
    {
        LoginViewModel login = ServiceLocator.Current.GetInstance<ViewModelLocator>().Login;
        if (login is not null)
            login.LoginComplete += OnLoginComplete;
        ContentSource = new Uri("/Pages/LoginScreen.xaml", UriKind.Relative);
    }

    private void OnLoginComplete(object sender, EventArgs e)
    {
        // Login state is cleared before the loading page appears.
        ServiceLocator.Current.GetInstance<ViewModelLocator>()?.ClearLogin();
        ContentSource = new Uri("/Pages/LoadingScreen.xaml", UriKind.Relative);
        DoPostLoginConfig();
    }

    /// <summary>
    /// Runs on the UI thread up to its first await, so the scheduler taken here targets the
    /// dispatcher. Post-login services and web modules come first. Then the preference service is
    /// registered and created immediately (the true argument), so ApplyPreferences can read it
    /// before the welcome screen is shown.
    /// </summary>
    private async void DoPostLoginConfig()
    {
        var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        this._serviceInitializer.InitialisePostLoginServices();
        this.InitialiseProductWebServiceModule();
        // The text change runs on the dispatcher through the UI scheduler, and the await resumes
        // only after the message is set.
        await Task.Factory.StartNew(() => { this.UpdateLoadingText("Applying settings.."); },
                       System.Threading.CancellationToken.None,
                        TaskCreationOptions.None,
                        uiScheduler);

        SimpleIoc.Default.Register<IUserPrefsService>(() => { return new Services.UserPreferences.DefaultUserPrefsService(); }, true);
        this.ApplyPreferences();
        this.ShowWelcomeScreen();
    }

    /// <summary>
    /// Registers the four product-related web service clients, each only when the locator does not
    /// already hold one, so repeated logins reuse existing instances. Throws when no locator is
    /// registered.
    /// </summary>
    private void InitialiseProductWebServiceModule()
    {
        WebServiceModuleLocator webModuleLocator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
        if (webModuleLocator is null)
            throw new Exception("No web service module locator found.");
        IMintakaServerClient prodService = webModuleLocator.FindModule<EcoConnectProductService>();
        if (prodService is null)
        {
            prodService = new EcoConnectProductService();
            webModuleLocator.RegisterModule(prodService.GetType(), prodService, true);
        }
        IMintakaServerClient prodImageService = webModuleLocator.FindModule<EcoConnectProductImageService>();
        if (prodImageService is null)
        {
            prodImageService = new EcoConnectProductImageService();
            webModuleLocator.RegisterModule(prodImageService.GetType(), prodImageService, true);
        }
        IMintakaServerClient imageService = webModuleLocator.FindModule<EcoConnectImageService>();
        if (imageService is null)
        {
            imageService = new EcoConnectImageService();
            webModuleLocator.RegisterModule(imageService.GetType(), imageService, true);
        }
        IMintakaServerClient gpService = webModuleLocator.FindModule<EcoConnectProductGroupTableService>();
        if (gpService is null)
        {
            gpService = new EcoConnectProductGroupTableService();
            webModuleLocator.RegisterModule(gpService.GetType(), gpService, true);
        }
    }

    private void UpdateLoadingText(string message)
    {
        ServiceLocator.Current.GetInstance<ViewModelLocator>().LoadingScreen.Message = message;
    }

    /// <summary>
    /// Loads every module listed in the module catalog. Each module type is resolved from its name,
    /// its name is shown on the loading page through the UI scheduler, and an instance is created.
    /// A failure on one module is logged, and the loop moves on to the next.
    /// </summary>
    private async Task PrepareDynamicModules(TaskScheduler uiScheduler)
    {

        // The default product action service is registered only when none exists, and it is
        // created immediately.
        if (!SimpleIoc.Default.IsRegistered<IProductActionService>())
            SimpleIoc.Default.Register<IProductActionService>(() => new DefaultProductActionService(), true);
        IModuleCatalog catalog = null;
        try
        {
            catalog = ServiceLocator.Current.GetInstance<IModuleCatalog>();
        }
        catch (Exception ex)
        {

        }
        catalog.Initialize();
        var moduleInfoList = catalog.Modules.ToList();
        foreach(IModuleInfo module in moduleInfoList)
        {
            try
            {

                Type moduleType = null;
                // Type.GetType needs an assembly-qualified name unless the type lives in the
                // calling assembly or the core library; an unresolved name is raised as an error
                // and logged below.
                moduleType = Type.GetType(module.ModuleType);
                if (moduleType is null)
                {
                    throw new Exception("Error initialising module: " + module.ModuleType);
                }
                string msg = "Loading " + moduleType.Module.Name;
                await Task.Factory.StartNew(() => { this.UpdateLoadingText(msg); },
                           System.Threading.CancellationToken.None,
                            TaskCreationOptions.None,
                            uiScheduler);
                var dmod = (IModule)Activator.CreateInstance(moduleType);
                moduleType = null;

            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, "Error loading a module.");
            }
        }
    }

    /// <summary>
    /// Keeps menu enablement and both workspace UI visibility flags in step.
    /// </summary>
    public void EnableMainMenu(bool enabled)
    {
        IsMainMenuEnabled = enabled;
        IsWorkspaceUiVisible = enabled;
        IsWsActiveUiVisible = enabled;
    }

    /// <summary>
    /// Tears down in order: view-model state, the token sign-out (started without waiting),
    /// post-login services, the layout page and the menu. It then queues ShowLogin on the UI
    /// scheduler. If any step throws, the error is logged, and the menu, connection flags and login
    /// page are reset directly.
    /// </summary>
    public void Logout()
    {
        try
        {
            ViewModelLocator vmLocator = ServiceLocator.Current.GetInstance<ViewModelLocator>();
            if (vmLocator is not null)
            {
                vmLocator.ClearLogin();
                vmLocator.ClearWelcomeScreen();
            }
            SignOutFromMsAccount();
            this._serviceInitializer.ClearPostLoginServices();
            this.HideDockManager();
            EnableMainMenu(false);
            Task.Factory.StartNew(() => { ShowLogin(); },
                           System.Threading.CancellationToken.None,
                            TaskCreationOptions.None,
                            TaskScheduler.FromCurrentSynchronizationContext());

            IsDbConnected = false;
            _connectionChecking = false;
        }
        catch (Exception e)
        {
            string m = e.Message;
            ServiceLocator.Current.GetInstance<ILoggingService>().LogException(e, "Error during logout.");
            IsDbConnected = false;
            _connectionChecking = false;
            EnableMainMenu(false);
            ShowLogin();
        }
    }

    /// <summary>
    /// Reached after post-login setup, so the database is assumed connected here and health
    /// checking is switched on. The timer is created only on the first call.
    /// </summary>
    public void ShowWelcomeScreen()
    {
        WelcomeScreenViewModel viewModel = ServiceLocator.Current.GetInstance<ViewModelLocator>().WelcomeScreen;
        viewModel.RefreshWorkspaces();
        viewModel.IsWorkspaceActive = false;
        EnableMainMenu(false);
        ContentSource = new Uri("/Pages/WelcomePage.xaml", UriKind.Relative);
        IsDbConnected = true;
        _connectionChecking = true;
        if (_timer is null)
            SetNextCheckingEvent();
    }

    // this needs to run async so it doesn't break login
    private async void SignOutFromMsAccount()
    {
        await ServiceLocator.Current.GetInstance<TokenService>().SignOut();
    }

    /// <summary>
    /// A DispatcherTimer repeats until stopped, so a single start runs CheckDbConnection every
    /// interval on the UI thread.
    /// </summary>
    private void SetNextCheckingEvent()
    {
        if (!_connectionChecking)
            return;
        this._timer = new DispatcherTimer();
        // 20 minutes interval
        this._timer.Interval = TimeSpan.FromMinutes(20);
        this._timer.Tick += new EventHandler(this.CheckDbConnection);
        this._timer.Start();
    }
    /// <summary>
    /// The server counts as connected only when the echo reply is non-empty and contains
    /// "healthcheck". An empty reply, any other text or any exception sets IsDbConnected to false.
    /// </summary>
    private async void CheckDbConnection(object sender, EventArgs e)
    {
        try
        {
            string msg = await EcoConnectHealthCheckService.EchoTest();
            this.IsDbConnected = (!string.IsNullOrEmpty(msg) && msg.Contains("healthcheck"));
        }
        catch
        {
            this.IsDbConnected = false;
        }

    }
    private void NetworkChanged(object sender, EventArgs e)
    {
        // NetworkAddressChanged is raised off the UI thread, so the check is marshalled onto the
        // dispatcher before it touches IsDbConnected.
        this.Dispatcher?.Invoke(new Action(() =>
        {
            this.CheckDbConnection(sender, e);
        }));
    }

    /// <summary>
    /// Applies the appearance at once when the settings are already valid; otherwise it waits for
    /// SettingsReloaded. Only the concrete default service is handled, and any other registered
    /// implementation leaves the appearance unchanged.
    /// </summary>
    private void ApplyPreferences()
    {
        var prefService = ServiceLocator.Current.GetInstance<IUserPrefsService>() as Services.UserPreferences.DefaultUserPrefsService;
        if (prefService is null) return;

        if (prefService.IsValid)
        {
            this.UpdateAppearance(prefService);
        }
        else
        {
            prefService.SettingsReloaded += PrefsServiceSettingsReloaded;
        }
    }

    /// <summary>
    /// Any exception while reapplying is swallowed, leaving the current appearance in place.
    /// </summary>
    private void PrefsServiceSettingsReloaded(object sender, EventArgs e)
    {
        try
        {
            Services.UserPreferences.DefaultUserPrefsService prefService =
               ServiceLocator.Current.GetInstance<IUserPrefsService>() as Services.UserPreferences.DefaultUserPrefsService;

            this.UpdateAppearance(prefService);
        }
        catch (Exception ex)
        {
        }
    }

    private void UpdateAppearance(Services.UserPreferences.DefaultUserPrefsService prefsService)
    {
        if (prefsService is not null)
        {
            // Only the exact lower-case string "large" selects the large font; any other value
            // selects small.
            FirstFloor.ModernUI.Presentation.AppearanceManager.Current.FontSize =
            prefsService.DefaultFontSize.Equals("large") ? FirstFloor.ModernUI.Presentation.FontSize.Large : FirstFloor.ModernUI.Presentation.FontSize.Small;
            FirstFloor.ModernUI.Presentation.AppearanceManager.Current.AccentColor = prefsService.DefaultAccentColor;
            FirstFloor.ModernUI.Presentation.AppearanceManager.Current.ThemeSource = prefsService.DefaultAppTheme.Source;
        }
    }
}
