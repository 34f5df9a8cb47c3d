/*
 * The account popup under the main window's account button: shows the user name and records
 * whether the user chose to sign out or to change the password, then closes its popup so the
 * main window can act on the choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Dalveno.EcoConnectDesktop.Windows
{
    public partial class AccountWindow : UserControl
    {
        public AccountWindow()
        {
            InitializeComponent();
        }

        public string Username
        {
            set => UsernameText.Text = value;
        }

        public bool LogoutCLicked { get; private set; }

        public bool ChangePasswordClicked { get; private set; }

        private void OnLogout(object sender, RoutedEventArgs e)
        {
            LogoutCLicked = true;
            ClosePopup();
        }

        private void OnChangePassword(object sender, RoutedEventArgs e)
        {
            ChangePasswordClicked = true;
            ClosePopup();
        }

        private void ClosePopup()
        {
            if (Parent is Popup popup)
                popup.IsOpen = false;
        }
    }
}
