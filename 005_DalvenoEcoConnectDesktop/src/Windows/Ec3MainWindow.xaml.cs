/*
 * Main window base that adds bindable dependency properties for the header logo, the status bar
 * connection icon and flags for the workspace menu items, the main menu and the database
 * connection indicator. Each CLR property only wraps GetValue and SetValue, because WPF bindings
 * and styles set the dependency property directly and skip the wrapper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FirstFloor.ModernUI.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Windows
{
    public class Ec3MainWindow : ModernWindow
    {
        /// <summary>
        /// No default metadata, so the logo is null until set.
        /// </summary>
        public static readonly DependencyProperty LogoSourceProperty = DependencyProperty.Register("LogoSource",
            typeof(ImageSource), typeof(Ec3MainWindow));
        /// <summary>
        /// The workspace flags and the connection flag start false; the main menu flag starts true.
        /// </summary>
        public static readonly DependencyProperty IsWsActiveUiVisibleProperty = DependencyProperty.Register("IsWsActiveUiVisible", typeof (bool), typeof(Ec3MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsWorkspaceUiVisibleProperty = DependencyProperty.Register("IsWorkspaceUiVisible", typeof (bool), typeof(Ec3MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsMainMenuEnabledProperty = DependencyProperty.Register("IsMainMenuEnabled", typeof (bool), typeof(Ec3MainWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty IsDbConnectedProperty = DependencyProperty.Register("IsDbConnected", typeof(bool), typeof(Ec3MainWindow), new PropertyMetadata(false));
        /// <summary>
        /// Like the logo, null until a source is assigned.
        /// </summary>
        public static readonly DependencyProperty ConnectionSourceProperty = DependencyProperty.Register("ConnectionSource", typeof(ImageSource), typeof(Ec3MainWindow));

        /// <summary>
        /// A 30 x 30 logo for inclusion in the Window Header
        /// </summary>
        public ImageSource LogoSource
        {
            get
            {
                return (ImageSource)GetValue(LogoSourceProperty);
            }
            set
            {
                SetValue(LogoSourceProperty, value);
            }
        }

        // Determines whether to show the 'Active' ActiveWorkSpaceToolStripMenuItem, in DalvenoMainMenu.
        public bool IsWsActiveUiVisible
        {
            get { return (bool)GetValue(IsWsActiveUiVisibleProperty); }
            // Setter logic placed here is bypassed when the value arrives through a binding, so
            // side effects belong in property metadata callbacks.
            set { SetValue(IsWsActiveUiVisibleProperty, value); }
        }

        // Determines whether the DalvenoMainMenu is shown in the main application window.
        public bool IsMainMenuEnabled
        {
            get { return (bool)GetValue(IsMainMenuEnabledProperty); }
            set { SetValue(IsMainMenuEnabledProperty, value); }
        }

        public bool IsWorkspaceUiVisible
        {
            get { return (bool)GetValue(IsWorkspaceUiVisibleProperty); }
            set { SetValue(IsWorkspaceUiVisibleProperty, value); }
        }

        public bool IsDbConnected
        {
            // Reads false until set, per its registered default.
            get { return (bool)GetValue(IsDbConnectedProperty); }
            set { SetValue(IsDbConnectedProperty, value); }
        }

        /// <summary>
        /// A 25 x 25 icon for inclusion in the Statusbar
        /// </summary>
        public ImageSource ConnectionSource
        {
            get
            {
                return (ImageSource)GetValue(ConnectionSourceProperty);
            }
            set
            {
                SetValue(ConnectionSourceProperty, value);
            }
        }
    }
}
