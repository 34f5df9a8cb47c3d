/*
 * Lists the recipients of the alert being edited, with add, modify and delete. It is created without a data context and binds to the shared RecipientsViewModel.
 */
using Dalveno.EcoConnect3.ECModAlertMgr.ViewModel;

namespace Dalveno.EcoConnect3.ECModAlertMgr.Components
{
    public partial class EditRecipientsHome
    {
        public EditRecipientsHome()
        {
            InitializeComponent();
            DataContext = RecipientsViewModel.Instance;
        }
    }
}
