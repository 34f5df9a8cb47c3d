using System.Windows;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    /// <summary>
    /// Interaction logic for ShareUI.xaml
    /// </summary>
    public partial class ShareUI
    {
        public ShareUI()
        {
            InitializeComponent();
        }
    }
}
