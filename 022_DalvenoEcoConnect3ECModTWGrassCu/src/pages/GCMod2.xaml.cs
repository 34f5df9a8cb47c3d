/*
 * The "Commit changes" page: for users who may commit, it shows a station's current value and
 * commits a new one through its own GrassCuringViewModel.
 */
using Dalveno.EcoConnect3.ECModTWGrassCuring.ViewModel;

namespace Dalveno.EcoConnect3.ECModTWGrassCuring.pages
{
    public partial class GCMod2
    {
        public GCMod2()
        {
            InitializeComponent();
            DataContext = new GrassCuringViewModel();
        }
    }
}
