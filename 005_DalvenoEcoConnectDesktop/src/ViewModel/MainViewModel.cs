/*
 * Backs the main login form: it keeps username, password and selected server, offers the list
 * of servers the settings name, and exposes a command that authenticates through the registered credential manager.
 * The command is disabled while a request is in flight and until both username and password are
 * filled. When authentication completes, the result and the granted capabilities are appended to
 * Status and the command is enabled again. Title is built from an application resource and the
 * executing assembly's version.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect.Initializer;


namespace Dalveno.EcoConnectDesktop.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvmlight</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class MainViewModel : NotifyPropertyChanged
    {
        #region Constructor

        public MainViewModel()
        {
            // The command evaluates CanBeginGetCredentials, so the button stays disabled until
            // both fields hold text.
            BeginGetCredentialsCommand = new RelayCommand(BeginGetCredentials, CanBeginGetCredentials);

            BuildUriList();
        }

        /// <summary>
        /// Seeds the server list with the configured servers and selects the current one (without
        /// the loader, with two entries and the first); the field is set directly
        /// because nothing is bound yet.
        /// </summary>
        private void BuildUriList()
        {
            // The servers the settings name (DefaultServer, AltServerList), when the loader is registered.
            var loader = ServiceLocator.Current.GetInstance<ServerSpecificationLoader>();
            if (loader != null)
            {
                foreach (var server in loader.AltServers.Prepend(loader.DefaultServerEndpoint))
                    _serverUriList.Add(server.Uri);
                _serverUri = loader.CurrentServerEndpoint.Uri;
                return;
            }

            string serverUriA = "https://server-a.example";
            string serverUriB = "https://server-b.example:7002";

            _serverUriList.Add(serverUriA);
            _serverUriList.Add(serverUriB);

            _serverUri = serverUriA;
        }
        #endregion

        #region Private fields

        private string _username;
        private string _password;
        private string _serverUri;
        private ObservableCollection<string> _serverUriList = new ObservableCollection<string>();
        private bool _showScroller;
        private string _status;
        private bool _disableButton;

        /// <summary>
        /// Starts true, so the application menu is enabled until a caller turns it off.
        /// </summary>
        private bool _isApplicationMenuEnabled = true;

        #endregion Private fields

        #region Public properties

        public bool IsApplicationMenuEnabled
        {
            get { return _isApplicationMenuEnabled; }
            set
            {
                _isApplicationMenuEnabled = value;
                OnPropertyChanged("IsApplicationMenuEnabled");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public string Title
        {
            get
            {
                // FindResource throws if ApplicationTitleString is not in the application
                // resources.
                var titleBarText = ((string) Application.Current.FindResource("ApplicationTitleString"));

                // Version.ToString gives all four parts, so the title reads as the resource text,
                // then ' v' and major.minor.build.revision; it is recomputed on each read and
                // never raises a notification.
                var wk = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return titleBarText + " v" + wk;
            }
        }

        public string ServerUri
        {
            get { return _serverUri; }
            set
            {
                _serverUri = value;
                OnPropertyChanged("ServerUri");
            }
        }

        public ObservableCollection<string> ServerUriList
        {
            get { return _serverUriList; }
            set
            {
                _serverUriList = value;
                OnPropertyChanged("ServerUriList");
            }
        }

        // Used to control the scrollbar display
        public bool ShowScroller
        {
            get { return _showScroller; }
            set
            {
                _showScroller = value;
                OnPropertyChanged("ShowScroller");
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        #endregion Public properties

        #region Commands and actionable things.

        public RelayCommand BeginGetCredentialsCommand { get; }

        /// <summary>
        /// Returns false while a request is pending; otherwise it returns true only when both
        /// fields are non-empty, e.g. a filled username with an empty password gives false.
        /// </summary>
        public bool CanBeginGetCredentials()
        {
            if (_disableButton)
                return false;

            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
                return true;

            return false;
        }

        public void BeginGetCredentials()
        {
            // Setting the flag makes CanBeginGetCredentials return false before Authenticate is
            // called.
            _disableButton = true;
            ShowScroller = true;

            var credMgr = ServiceLocator.Current.GetInstance<ICredentialManager>();
            // The selected server is passed to the credential manager before authentication, so
            // the request uses it.
            credMgr.MintakaServerUri = ServerUri;
            // The handler is attached per attempt and removed in OnAuthenticationComplete, so
            // repeated logins do not stack handlers.
            credMgr.AuthenticationComplete += OnAuthenticationComplete;
            credMgr.Authenticate(Username, Password);
        }

        private void OnAuthenticationComplete(object sender, EventArgs e)
        {
            // Relies on the locator returning the same credential manager instance the handler was
            // attached to.
            var credMgr = ServiceLocator.Current.GetInstance<ICredentialManager>();
            credMgr.AuthenticationComplete -= OnAuthenticationComplete;
            if (credMgr.IsAuthenticated)
            {
                // Status builds up across attempts. With two capabilities a and b it gains 'Login
                // succeeded.\n2 capabilit(ies):\n - a\n - b\n'.
                Status += "Login succeeded.\n" + credMgr.Capabilities.Count + " capabilit(ies):\n";
                foreach (var cap in credMgr.Capabilities)
                    Status += " - " + cap + "\n";
            }
            else
            {
                Status += "Login failed.\n";
                Status += credMgr.ErrorMessage;
            }

            _disableButton = false;
            ShowScroller = false;
            // _disableButton is a plain field, so the command must be told to re-query
            // CanBeginGetCredentials before the button enables again.
            BeginGetCredentialsCommand.RaiseCanExecuteChanged();
            if (credMgr.IsAuthenticated)
                ViewModelLocator.LoginStatic.InvokeLoginComplete();
        }

        #endregion
    }
}
