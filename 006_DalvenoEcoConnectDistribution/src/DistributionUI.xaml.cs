/*
 * A user control whose markup-built content gets all its bindings from the view model given to its
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect.Distribution.ViewModel;
using UserControl=System.Windows.Controls.UserControl;

namespace Dalveno.EcoConnect.Distribution
{
    /// <summary>
    /// Interaction logic for DistributionUI.xaml
    /// </summary>
    public partial class DistributionUI : UserControl
    { 

        public DistributionUI(DistributionViewModelBase viewModel)
        {
            InitializeComponent();
            // The markup's elements exist by now, and they inherit this view model as their data
            // context.
            DataContext = viewModel;
        }

    }
}
