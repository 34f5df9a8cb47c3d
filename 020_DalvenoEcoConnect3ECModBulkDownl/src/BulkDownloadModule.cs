/*
 * Plugs the bulk download tool into the host application. When Prism calls OnInitialized,
 * Initialize fetches the product action service from the service locator and registers this module
 * as a tool provider. The host can then read the tool's name, icon, settings key, capability lists
 * and view through the IToolProvider members.
 */
using System.Collections.Generic;
using System.Windows;

using Microsoft.Practices.ServiceLocation;

using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Prism.Ioc;
using Prism.Modularity;


namespace Dalveno.EcoConnect3.ECModBulkDownload
{
	public class BulkDownloadModule : IModule, IToolProvider
	{

        #region IModule
        public void Initialize()
        {
			IProductActionService actSvc = ServiceLocator.Current.GetInstance<IProductActionService>();
			actSvc.RegisterToolProvider(this);
		}
		#endregion
		

		#region IToolProvider
		public string IconSource => "/Dalveno.EcoConnect3.ECModBulkDownload;component/Images/Icon.png";
		public string Name => "Bulk Data Download";
		public string Description => "Tools for downloading bulk forecast and observation data.";
		public string SettingsKey => "EcApp:TOOL-BLK-DL";
		/// <summary>
		/// Each read builds a new MainContainer, so callers get a fresh view rather than a shared
		/// one.
		/// </summary>
		public UIElement View => new Dalveno.EcoConnect3.ECModBulkDownload.View.MainContainer();
		
		public List<string> GetLaunchCapabilityRequirement()
		{
			return new List<string>();
		}
		
		public List<string> GetAdditionalCapabilityRequirement()
		{
			return new List<string>();
		}
		#endregion

        #region IModule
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
