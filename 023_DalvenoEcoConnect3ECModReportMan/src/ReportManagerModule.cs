/*
 * Registers the Report Manager as a Prism module and as a tool provider with the product action
 * service. It describes the tool's icon, name, description, settings key and launch capabilities,
 * and supplies its view. Prism calls OnInitialized, which calls Initialize, and that registers
 * this instance.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect3.ECModReportManager.View;
using Prism.Ioc;
using Prism.Modularity;

namespace Dalveno.EcoConnect3.ECModReportManager
{
    public class ReportManagerModule : IModule, IToolProvider
    {
        public void Initialize()
        {
            ServiceLocator.Current.GetInstance<IProductActionService>().RegisterToolProvider(this);        
        }

        public string IconSource => "/Dalveno.EcoConnect3.ECModReportManager;component/Images/Reporting.png";
        public string Name => "Report Manager";
        public string Description => "Create and schedule reports and manage their distribution";
        public string SettingsKey => "EcApp:TOOL-REPORTING";
        /// <summary>
        /// Each read builds a new MainContainer, and with it a new AppViewModel.
        /// </summary>
        public UIElement View => new MainContainer();
        public List<string> GetLaunchCapabilityRequirement()
        {
            // These are the same capability strings that AppViewModel.ConstructTools checks before
            // adding the template and distribution tools.
            return new List<string>{"REPORT-TEMPLATE", "DISTRIBUTION-LIST"};
        }

        public List<string> GetAdditionalCapabilityRequirement()
        {
            return new List<string>();
        }



        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
           Initialize();
        }
    }
}
