/*
 * The open-template dialog's content; its data context is a ChooseTemplateViewModel.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    public partial class ChooseTemplateUI : UserControl
    {
        public ChooseTemplateUI()
        {
            InitializeComponent();
        }
    }
}
