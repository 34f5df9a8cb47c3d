/*
 * Top-level Report Manager view, which gets its own AppViewModel as DataContext when it is
 * constructed.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModReportManager.View
{
    /// <summary>
    /// Interaction logic for MainContainer.xaml
    /// </summary>
    public partial class MainContainer : UserControl
    {
        private ViewModel.AppViewModel _viewModel;
        public MainContainer()
        {
            InitializeComponent();
            // Each MainContainer owns a separate AppViewModel, so tool lists and modes are never
            // shared between instances.
            _viewModel = new ViewModel.AppViewModel();
            DataContext = _viewModel;
        }
    }
}
