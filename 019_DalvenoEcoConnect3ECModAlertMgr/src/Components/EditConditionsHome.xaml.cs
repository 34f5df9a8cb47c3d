/*
 * Lists the conditions of the alert being edited, with add, modify and delete.
 */
namespace Dalveno.EcoConnect3.ECModAlertMgr.Components
{
    public partial class EditConditionsHome
    {
        public EditConditionsHome()
        {
            InitializeComponent();
        }
    }
}
