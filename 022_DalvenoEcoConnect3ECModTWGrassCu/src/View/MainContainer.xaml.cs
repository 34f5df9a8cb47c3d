/*
 * Code-behind for a container control whose markup is an empty grid; it only loads that markup.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModTWGrassCuring.View
{
    /// <summary>
    /// Interaction logic for MainContainer.xaml
    /// </summary>
    public partial class MainContainer : UserControl
    {
        public MainContainer()
        {
            InitializeComponent();
        }
    }
}
