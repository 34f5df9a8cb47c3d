/*
 * Plugs the sharing tool into the host: when Prism calls OnInitialized, the module registers
 * itself as a tool provider with the product action service. That service then reads the tool's
 * name, icon, settings key, capability lists and view from it.
 */
using FirstFloor.ModernUI.Presentation;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect3.ECModTWShareTools.View;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;
using System.Windows;

namespace Dalveno.EcoConnect3.ECModTWShareTools
{
    public class ShareToolsModule : IModule, IToolProvider
    {
        public void Initialize()
        {
            ServiceLocator.Current
                .GetInstance<IProductActionService>()
                .RegisterToolProvider(this);
        }

        public string IconSource => "/Dalveno.EcoConnect3.ECModShareTools;component/Images/Icon.png";

        public string Name => "Resource Sharing";

        public string Description => "Share workpsaces and products.";

        public string SettingsKey => "EcApp:TOOL-SHARING";

        /// <summary>
        /// Builds a new MainContainer on every read, so each caller gets its own control.
        /// </summary>
        public UIElement View => new MainContainer();

        public List<string> GetLaunchCapabilityRequirement()
        {
            return ["PUBLISH_PRODUCT", "PUBLISH_WORKSPACE"];
        }

        public List<string> GetAdditionalCapabilityRequirement()
        {
            return [];
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Nothing to do here.
        }

        /// <summary>
        /// Prism calls this after RegisterTypes, and the service locator must already resolve
        /// IProductActionService at this point.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            Initialize();
        }
    }
}
