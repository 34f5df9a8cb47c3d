/*
 * Lists the user's alert definitions, with add, modify, copy and delete, and the way back home.
 */
namespace Dalveno.EcoConnect3.ECModAlertMgr.Components
{
    public partial class AlertSettingsHome
    {
        public AlertSettingsHome()
        {
            InitializeComponent();
        }
    }
}
