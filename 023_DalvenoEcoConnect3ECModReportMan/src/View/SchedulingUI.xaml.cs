/*
 * Scheduling view that gets a new SchedulingViewModel as DataContext each time it is constructed.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModReportManager.ViewModel;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    /// <summary>
    /// Interaction logic for SchedulingUI.xaml
    /// </summary>
    public partial class SchedulingUI : UserControl
    {
        public SchedulingUI()
        {
            InitializeComponent();
            DataContext = new SchedulingViewModel();
        }
    }
}
