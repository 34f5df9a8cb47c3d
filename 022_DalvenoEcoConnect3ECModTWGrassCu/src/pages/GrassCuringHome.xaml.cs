/*
 * Loads a tab host whose only tab, Update, opens the station curing editor page. ShowCommitPage
 * appends a further Commit changes tab to that same host at run time.
 */
using System;
using System.Windows.Controls;
using FirstFloor.ModernUI.Presentation;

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
        }

        private void ShowCommitPage()
        {
            PageTab.Links.Add(
                new Link{DisplayName = "Commit changes", Source = new Uri("/Dalveno.EcoConnect3.ECModGrassCuring;component/pages/GCMod2.xaml", UriKind.Relative)});
        }
    }
}
