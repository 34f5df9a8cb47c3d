/*
 * Hosts the tool's view: AlertMgrModule.View hands this container to the host, and it only loads
 * its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModAlertMgr.View
{
    /// <summary>
    /// Interaction logic for MainContainer.xaml
    /// </summary>
    public partial class MainContainer
    {
        public MainContainer()
        {
            InitializeComponent();
        }
    }
}
