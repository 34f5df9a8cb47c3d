/*
 * Hosts the station curing editor and gives each page instance its own GrassCuringViewModel, which
 * starts loading stations when it is created.
 */
using System.Windows.Controls;
using Dalveno.EcoConnect3.ECModTWGrassCuring.ViewModel;

namespace Dalveno.EcoConnect3.ECModTWGrassCuring.pages
{
    /// <summary>
    /// Interaction logic for GCMod1.xaml
    /// </summary>
    public partial class GCMod1
    {
        public GCMod1()
        {
            InitializeComponent();
            DataContext = new GrassCuringViewModel();
        }
    }
}
