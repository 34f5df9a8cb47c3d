/*
 * Code-behind for the list prompt: a prompt label above a list box, filled and read by
 * SimpleParamUiImpl.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Services.SimpleParam
{
    /// <summary>
    /// Interaction logic for SimpleListPrompt.xaml
    /// </summary>
    public partial class SimpleListPrompt : UserControl
    {
        public SimpleListPrompt()
        {
            InitializeComponent();
        }
    }
}
