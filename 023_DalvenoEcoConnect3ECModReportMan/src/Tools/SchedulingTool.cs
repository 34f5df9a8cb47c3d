/*
 * Describes the scheduling tool through IToolProvider; unlike the other two tools shown, both
 * capability lists it returns are empty, and each read of View builds a new SchedulingUI.
 */
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect3.ECModReportManager.View;
using System.Collections.Generic;
using System.Windows;

namespace Dalveno.EcoConnect3.ECModReportManager.Tools
{
    public class SchedulingTool : IToolProvider
    {
        public string IconSource => "/Dalveno.EcoConnect3.ECModReportManager;component/Images/Calendar.png";

        public string Name => "Scheduling";

        public string Description => "Schedule production and distribution of reports";

        public string SettingsKey => "Rep:Scheduling";

        public UIElement View => new SchedulingUI();

        /// <summary>
        /// A new empty list on each call, so changes one caller makes do not carry over to later
        /// calls.
        /// </summary>
        public List<string> GetLaunchCapabilityRequirement()
        {
            return new();
        }

        public List<string> GetAdditionalCapabilityRequirement()
        {
            return new();
        }
    }
}
