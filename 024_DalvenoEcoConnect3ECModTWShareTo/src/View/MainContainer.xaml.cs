/*
 * Hosts the sharing tool and uses itself as the data context, so the XAML can bind to the path of
 * the share page to load.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModTWShareTools.View
{
    /// <summary>
    /// Interaction logic for MainContainer.xaml
    /// </summary>
    public partial class MainContainer : UserControl
    {
        public MainContainer()
        {
            InitializeComponent();

            DataContext = this;
        }

        public string SelectedSource
        {
            get
            {
                var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
                // Users with PUBLISH_WORKSPACE get the workspace page and all others get the
                // product page. The credential manager is asked again on each read.
                return !credentialManager.Capabilities.Contains("PUBLISH_WORKSPACE")
                    ? "/Dalveno.EcoConnect3.ECModShareTools;component/view/ShareProduct.xaml"
                    : "/Dalveno.EcoConnect3.ECModShareTools;component/view/ShareWorkspace.xaml";
            }
        }
    }
}
