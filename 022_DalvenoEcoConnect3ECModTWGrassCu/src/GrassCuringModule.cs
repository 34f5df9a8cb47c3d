/*
 * The grass curing tool: a Prism module that registers itself with the product action service as a
 * tool, launched by users who may update grass curing values.
 */
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect3.ECModTWGrassCuring.View;
using Prism.Ioc;
using Prism.Modularity;
using System.Collections.Generic;
using System.Windows;

namespace Dalveno.EcoConnect3.ECModTWGrassCuring
{
    public class GrassCuringModule : IModule, IToolProvider
    {
        public void Initialize()
        {
            // The tool is only listed once this call runs from OnInitialized, so the service
            // locator must already hold the product action service.
            ServiceLocator.Current
                .GetInstance<IProductActionService>()
                .RegisterToolProvider(this);
        }

        public string IconSource => "/Dalveno.EcoConnect3.ECModGrassCuring;component/Images/Icon.png";

        public string Name => "Grass Curing";

        public string Description => "View and update grass curing values.";

        public string SettingsKey => "EcApp:TOOL-GRASSCURING";

        /// <summary>
        /// Each read of View builds a new MainContainer.
        /// </summary>
        public UIElement View => new MainContainer();

        public List<string> GetLaunchCapabilityRequirement()
        {
            // A user without this capability cannot launch the tool.
            return ["FWSYS Allow Grass Curing Update"];
        }

        public List<string> GetAdditionalCapabilityRequirement()
        {
            return ["FWSYS Allow Grass Curing Change Commit"];
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Prism calls this after RegisterTypes, which registers nothing here.
            Initialize();
        }
    }
}
