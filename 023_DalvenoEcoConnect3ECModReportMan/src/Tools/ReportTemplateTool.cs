/*
 * Describes the report-template tool through IToolProvider with fixed strings, an icon path, a
 * settings key and a single launch capability, REPORT-TEMPLATE; it lists no additional
 * capabilities.
 */
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect3.ECModReportManager.View;
using System.Collections.Generic;
using System.Windows;

namespace Dalveno.EcoConnect3.ECModReportManager.Tools
{
    public class ReportTemplateTool : IToolProvider
    {
        public string IconSource => "/Dalveno.EcoConnect3.ECModReportManager;component/Images/Template.png";

        public string Name => "Report Templates";

        public string Description => "View and manage your report templates";

        public string SettingsKey => "Rep:Template";

        /// <summary>
        /// Each read creates a fresh ReportTemplateUI, so callers get a new instance every time.
        /// </summary>
        public UIElement View => new ReportTemplateUI();

        public List<string> GetLaunchCapabilityRequirement()
        {
            return new List<string>() { "REPORT-TEMPLATE" };
        }

        public List<string> GetAdditionalCapabilityRequirement()
        {
            return new();
        }
    }
}
