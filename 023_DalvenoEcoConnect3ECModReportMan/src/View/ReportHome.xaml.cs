/*
 * Home view that uses the caller's AppViewModel as DataContext instead of creating one;
 * AppViewModel.Home passes itself.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModReportManager.ViewModel;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    /// <summary>
    /// Interaction logic for ReportHome.xaml
    /// </summary>
    public partial class ReportHome : UserControl
    {
        public ReportHome(AppViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
