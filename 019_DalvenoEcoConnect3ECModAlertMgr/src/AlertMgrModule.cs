/*
 * Plugs the alert manager into the host as a Prism module that, once initialized, registers itself
 * with the product action service as a tool provider. The host can then read its icon, name,
 * description and settings key, check the launch capability and take View to show the tool.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect3.ECModAlertMgr.View;
using Prism.Ioc;
using Prism.Modularity;

namespace Dalveno.EcoConnect3.ECModAlertMgr
{
    public class AlertMgrModule : IModule, IToolProvider
    {
        #region Methods

        public void Initialize()
        {
            ServiceLocator.Current.GetInstance<IProductActionService>().RegisterToolProvider(this);
        }

        #endregion

        #region Properties

        public string IconSource =>
            @"/Dalveno.EcoConnect3.ECModAlertMgr;component/Images/Icon.png";

        public string Name => "Alerts Manager";

        public string Description => "Tools for managing your alerts.";

        public string SettingsKey => "EcApp:TOOL-ALERT-MGR";

        /// <summary>
        /// Each read builds a fresh MainContainer, so callers get a new view instance rather than a
        /// shared one.
        /// </summary>
        public UIElement View => new MainContainer();

        public List<string> GetLaunchCapabilityRequirement()
        {
            return new List<string> { "Create Alert Definition" };
        }

        public List<string> GetAdditionalCapabilityRequirement()
        {
            return new List<string> { };
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            Initialize();
        }
        #endregion
    }
}
