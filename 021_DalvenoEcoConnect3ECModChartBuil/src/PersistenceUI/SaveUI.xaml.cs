/*
 * Code-behind for a save screen whose markup is an empty Grid; it only loads the XAML.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnect3.ECModChartBuilder.PersistenceUI
{
    /// <summary>
    /// Interaction logic for SaveUI.xaml
    /// </summary>
    public partial class SaveUI : UserControl
    {
        public SaveUI()
        {
            InitializeComponent();
        }
    }
}
