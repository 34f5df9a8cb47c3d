/*
 * Code-behind for a page whose markup is an empty grid; it only loads that markup.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModTWGrassCuring.pages
{
    /// <summary>
    /// Interaction logic for GCMod5.xaml
    /// </summary>
    public partial class GCMod5
    {
        public GCMod5()
        {
            InitializeComponent();
        }
    }
}
