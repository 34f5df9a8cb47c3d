/*
 * The page shown while the post-login services start; it shows LoadingScreenViewModel.Message.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Pages
{
    public partial class LoadingScreen : UserControl
    {
        public LoadingScreen()
        {
            InitializeComponent();
        }
    }
}
