/*
 * Describes the distribution-list tool to its host through IToolProvider with fixed display
 * strings, an icon resource path, a settings key and one launch capability. Its view is a
 * DistributionUI bound to a view model for the Report list type.
 */
using Dalveno.EcoConnect.Distribution;
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect3.ECModReportManager.ViewModel;
using System.Collections.Generic;
using System.Windows;

namespace Dalveno.EcoConnect3.ECModReportManager.Tools
{
    public class DistributionListTool : IToolProvider
    {
        public string IconSource => "/Dalveno.EcoConnect3.ECModReportManager;component/Images/Mail.png";

        public string Name => "Distribution Lists";

        public string Description => "View and manage your distribution lists";

        public string SettingsKey => "Rep:Distribution";

        /// <summary>
        /// Expression-bodied, so each read builds a new view and view model rather than reusing
        /// one.
        /// </summary>
        public UIElement View => new DistributionUI(new ReportDistributionListViewModel(DistributionListType.Report));

        public List<string> GetLaunchCapabilityRequirement()
        {
            return new List<string>() { "DISTRIBUTION-LIST" };
        }

        public List<string> GetAdditionalCapabilityRequirement()
        {
            return new();
        }
    }
}
