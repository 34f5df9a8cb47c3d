/*
 * Report distribution list view model: it passes the list type to the shared base and turns on the
 * add-contact, system-user and list options.
 */
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.Distribution.ViewModel;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel
{
    public class ReportDistributionListViewModel : DistributionViewModelBase
    {
        public ReportDistributionListViewModel(DistributionListType distributionType) : base(distributionType)
        {
            ShowAddContact = true;
            ShowSystemUser = true;
            ShowList = true;
        }
       
    }
       
}
