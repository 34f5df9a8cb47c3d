/*
 * Builds a UserControl whose markup declares no child content, so its constructor only loads that
 * empty markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalveno.EcoConnectDesktop.WorkspaceUI
{
    /// <summary>
    /// Interaction logic for WorkspaceHomePage.xaml
    /// </summary>
    public partial class WorkspaceHomePage : UserControl
    {
        public WorkspaceHomePage()
        {
            InitializeComponent();
        }
    }
}
