/*
 * Code-behind for the text prompt: a prompt label above a text box, filled and read by
 * SimpleParamUiImpl.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.Services.SimpleParam
{
    /// <summary>
    /// Interaction logic for SimpleTextPrompt.xaml
    /// </summary>
    public partial class SimpleTextPrompt : UserControl
    {
        public SimpleTextPrompt()
        {
            InitializeComponent();
        }
    }
}
