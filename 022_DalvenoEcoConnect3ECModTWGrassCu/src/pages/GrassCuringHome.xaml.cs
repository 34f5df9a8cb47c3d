/*
 * Loads a tab host whose first tab, Update, opens the station curing editor page. For a user who
 * may commit, ShowCommitPage appends a further Commit changes tab to that same host.
 */
using System;
using System.Windows.Controls;
using FirstFloor.ModernUI.Presentation;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;

namespace Dalveno.EcoConnect3.ECModTWGrassCuring.pages
{
    /// <summary>
    /// Interaction logic for GrassCuringHome.xaml
    /// </summary>
    public partial class GrassCuringHome : UserControl
    {
        public GrassCuringHome()
        {
            InitializeComponent();

            if (ServiceLocator.Current.GetInstance<ICredentialManager>()?.HasCapability("FWSYS Allow Grass Curing Change Commit") == true)
            {
                ShowCommitPage();
            }
        }

        private void ShowCommitPage()
        {
            PageTab.Links.Add(
                new Link{DisplayName = "Commit changes", Source = new Uri("/Dalveno.EcoConnect3.ECModGrassCuring;component/pages/GCMod2.xaml", UriKind.Relative)});
        }
    }
}
