/*
 * The welcome screen page: hands the shared WelcomeScreenViewModel to its WelcomeUC, and resets it
 * (actions on, scrim off, home tab) each time the page is shown.
 */
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnectDesktop.ViewModel;

namespace Dalveno.EcoConnectDesktop.Pages
{
    public partial class WelcomePage : UserControl
    {
        public WelcomePage()
        {
            InitializeComponent();
            Welcome.SetViewModel(ServiceLocator.Current.GetInstance<ViewModelLocator>().WelcomeScreen);
            Loaded += (_, __) => Welcome.Reset();
        }
    }
}
