/*
 * Holds a product selector's state: a filter flag that starts false and the chosen ProductSummary,
 * neither of which raises change notifications.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonProduct.Model;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel
{
    public class EcSelectorViewModel : NotifyPropertyChanged
    {
        public EcSelectorViewModel()
        {
            ShowFilter = false;
        }

        public bool ShowFilter { get; set; }

        public ProductSummary  SelectedProduct { get; set; }
    }
}
