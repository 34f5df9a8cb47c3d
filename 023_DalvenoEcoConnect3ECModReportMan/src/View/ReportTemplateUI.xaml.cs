/*
 * Report template editor view that creates its own ReportTemplateViewModel and forwards the Delete
 * key to it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect3.ECModReportManager.ViewModel;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    /// <summary>
    /// Interaction logic for ReportTemplateUI.xaml
    /// </summary>
    public partial class ReportTemplateUI : UserControl
    {
        private ReportTemplateViewModel _viewModel;
        public ReportTemplateUI()
        {
            InitializeComponent();
            _viewModel = new ReportTemplateViewModel();
            DataContext = _viewModel;
            // The view model keeps a reference back to this view, so it is set after DataContext
            // is assigned.
            _viewModel.View = this;

        }
        /// <summary>
        /// Any key other than Delete is ignored; Delete asks the view model to delete an item.
        /// </summary>
        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key != Key.Delete) return;
            _viewModel.DeleteItem();

        }
    }
}
