/*
 * The sign-in page over MainViewModel: server, user name and password. A PasswordBox cannot be
 * bound, so its text is copied into the view model here; the model's command is then asked to
 * re-check whether it can run. MainViewModel raises LoginComplete once authentication succeeds.
 */
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnectDesktop.ViewModel;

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
    }
}
