/*
 * The alert manager's home screen: the current alert events, each with its detail and acknowledge buttons, and the way to the alert settings.
 */
namespace Dalveno.EcoConnect3.ECModAlertMgr.Components
{
    public partial class AlertMessageHome
    {
        public AlertMessageHome()
        {
            InitializeComponent();
        }
    }
}
