/*
 * The save dialog's content; its data context is a SaveComponentViewModel.
 */
using System.Windows.Controls;

namespace Dalveno.EcoConnect.Distribution.Components
{
    public partial class SaveUiComponent : UserControl
    {
        public SaveUiComponent()
        {
            InitializeComponent();
        }
    }
}
