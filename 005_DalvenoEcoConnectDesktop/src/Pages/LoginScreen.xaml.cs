/*
 * The sign-in page over MainViewModel: server, user name and password. A PasswordBox cannot be
 * bound, so its text is copied into the view model here; the model's command is then asked to
 * re-check whether it can run. MainViewModel raises LoginComplete once authentication succeeds.
 * A forgotten password is reset here, on the chosen server: a code is sent for the user name, and
 * the code with a new password resets it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnectDesktop.ViewModel;
using EcoConnectUserSvc;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnectDesktop.Pages
{
    public partial class LoginScreen : UserControl
    {
        public LoginScreen()
        {
            InitializeComponent();
            // The page starts with an empty password box: after a sign-out the model must not keep the last password.
            Loaded += (s, e) => OnCredentialsChanged(PasswordField, e);
        }

        private void OnCredentialsChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is not MainViewModel viewModel)
                return;
            if (sender is PasswordBox box)
                viewModel.Password = box.Password;
            else
                viewModel.Username = ((TextBox)sender).Text;
            viewModel.BeginGetCredentialsCommand.RaiseCanExecuteChanged();
        }

        private async void OnRequestReset(object sender, RoutedEventArgs e)
        {
            await ResetPasswordStep(viewModel => EcoConnectNewPasswordService.RequestNewPassword(viewModel.Username),
                "A reset code has been sent.");
        }

        private async void OnResetPassword(object sender, RoutedEventArgs e)
        {
            await ResetPasswordStep(viewModel => EcoConnectNewPasswordService.ResetPassword(ResetCodeField.Text, viewModel.Username, NewPasswordField.Password),
                "Your password has been reset: sign in with the new one.");
        }

        /// <summary>
        /// Points the password service at the chosen server, as signing in does, runs the step and
        /// shows its outcome.
        /// </summary>
        private async Task ResetPasswordStep(Func<MainViewModel, Task> step, string done)
        {
            if (DataContext is not MainViewModel viewModel)
                return;
            try
            {
                ServiceLocator.Current.GetInstance<ICredentialManager>().MintakaServerUri = viewModel.ServerUri;
                var locator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
                locator.RegisterModule(typeof(EcoConnectNewPasswordService), locator.FindModule<EcoConnectNewPasswordService>() ?? new EcoConnectNewPasswordService(), true);
                await step(viewModel);
                viewModel.Status += done + "\n";
            }
            catch (Exception ex)
            {
                viewModel.Status += "Password reset failed: " + ex.Message + "\n";
            }
        }
    }
}
