/*
 * Wraps an alert's detail view in place of the welcome page inside a ModernFrame; Back puts the
 * frame's earlier content back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Pages.Welcome
{
    public partial class WelcomeAlertDetailContainer : UserControl
    {
        public WelcomeAlertDetailContainer()
        {
            InitializeComponent();
        }

        public object RevertContent { get; set; }

        public Uri RevertUri { get; set; }

        public ModernFrame RevertFrame { get; set; }

        public void SetContent(UIElement content)
        {
            DetailHost.Content = content;
        }

        private void OnBack(object sender, RoutedEventArgs e)
        {
            if (RevertFrame != null)
                RevertFrame.Content = RevertContent;
        }
    }
}
