/*
 * The ICredentialManager of the client. Authenticate hands the user's name and password to the
 * REST clients, fills the REST base path from the RestfulBaseUrl setting and the server short name
 * from the server's host when they are unset, points the user, news, health-check and password
 * modules at the server, and reads the user's capabilities: a server that cannot be reached or a
 * refusal (401) is a failed login.
 * AuthenticationComplete is raised either way; a failure is then rethrown to a caller that awaits.
 * Register it as a singleton: listeners read the result from the instance that raised the event.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Model;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using EcoConnectUserSvc;

namespace Dalveno.EcoConnect2.ECIdentityManager
{
    public class CredentialManager : ICredentialManager
    {
        private TokenInfo _tokenInfo;

        public string MintakaServerUri { get; set; }

        public string Username { get; private set; }

        public string Password { get; private set; }

        public bool IsAuthenticated { get; private set; }

        public bool RunFromServer { get; set; }

        public bool HasError { get; private set; }

        public string ErrorMessage { get; private set; }

        public List<string> Capabilities { get; private set; } = new List<string>();

        public string ServerShortName { get; set; }

        public string RestfulBaseUri { get; set; }

        public TokenInfo TokenInfo
        {
            get => _tokenInfo;
            set
            {
                _tokenInfo = value;
                MintakaServerClient.SetToken(value);
            }
        }

        public event EventHandler AuthenticationComplete;

        public event EventHandler UserLoggedOut;

        public bool HasCapability(string testCapability)
        {
            return Capabilities.Contains(testCapability);
        }

        public async Task Authenticate(string username, string password)
        {
            if (username == null) throw new ArgumentNullException(nameof(username));
            if (password == null) throw new ArgumentNullException(nameof(password));

            Username = username;
            Password = password;
            IsAuthenticated = false;
            HasError = false;
            ErrorMessage = null;
            Capabilities = new List<string>();
            MintakaServerClient.SetCredentials(username, password);

            if (string.IsNullOrEmpty(RestfulBaseUri))
                RestfulBaseUri = ConfigurationManager.AppSettings["RestfulBaseUrl"];
            if (string.IsNullOrEmpty(ServerShortName) && Uri.TryCreate(MintakaServerUri, UriKind.Absolute, out var serverUri))
                ServerShortName = serverUri.Host;

            try
            {
                var locator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
                RegisterModule<EcoConnectUserService>(locator);
                RegisterModule<EcoConnectNewsService>(locator);
                RegisterModule<EcoConnectHealthCheckService>(locator);
                RegisterModule<EcoConnectNewPasswordService>(locator);

                // The clients answer nothing from a server they cannot reach, having reported the broken connection.
                if (await EcoConnectHealthCheckService.EchoTest() == null)
                    throw new HttpRequestException("The server cannot be reached: " + MintakaServerUri);
                Capabilities = (await EcoConnectUserService.GetCapabilitiesAsync() ?? Array.Empty<string>()).ToList();
                IsAuthenticated = true;
            }
            catch (Exception ex)
            {
                HasError = true;
                ErrorMessage = ex.Message;
                AuthenticationComplete?.Invoke(this, EventArgs.Empty);
                throw;
            }
            AuthenticationComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Registers the module, or points the registered one at the current server again.
        /// </summary>
        private static void RegisterModule<T>(WebServiceModuleLocator locator) where T : class, IMintakaServerClient, new()
        {
            locator.RegisterModule(typeof(T), locator.FindModule<T>() ?? new T(), true);
        }

        public void Logout()
        {
            Username = null;
            Password = null;
            IsAuthenticated = false;
            Capabilities = new List<string>();
            TokenInfo = null;
            MintakaServerClient.SetCredentials(null, null);
            UserLoggedOut?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks for the current and the new password and sends them to the server; the new one is
        /// used from then on.
        /// </summary>
        public async void ChangeUserPassword()
        {
            var window = new ChangePasswordWindow { Owner = Application.Current?.MainWindow };
            if (window.ShowDialog() != true) return;
            try
            {
                var message = await EcoConnectUserService.ChangeUserPasswordAsync(window.OldPassword, window.NewPassword);
                Password = window.NewPassword;
                MintakaServerClient.SetCredentials(Username, Password);
                MessageBox.Show(string.IsNullOrWhiteSpace(message) ? "Your password has been changed." : message, "Change password");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to change the password: " + ex.Message, "Change password");
            }
        }
    }
}
