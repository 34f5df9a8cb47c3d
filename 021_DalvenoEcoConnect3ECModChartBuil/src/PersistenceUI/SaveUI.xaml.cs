/*
 * Code-behind for the save screen: a name box and the messages of SaveDialogViewModel; it only loads the XAML.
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
