/*
 * Hosts the tool's view and, on construction, makes sure an EcoConnectBulkTaskService is
 * registered with the web service module locator, creating and registering one when none is found.
 * It throws if no locator is available, and on unload it calls the static Disposal on
 * BulkDownloadViewModel.
 */
using System;
using System.Windows.Controls;

using Dalveno.EcoConnect3.ECModBulkDownload.ViewModel;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc;
using System.Windows;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect3.ECModBulkDownload.View
{	
	/// <summary>
	/// Interaction logic for MainContainer.xaml
	/// </summary>
	public partial class MainContainer : UserControl
	{
        public MainContainer()
		{
            InitializeComponent();

            WebServiceModuleLocator wsLocator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
            if (wsLocator == null)
                throw new Exception("No web service module locator found");

            IMintakaServerClient client = wsLocator.FindModule<EcoConnectBulkTaskService>();
            if (client == null)
            {
                client = new EcoConnectBulkTaskService();
                wsLocator.RegisterModule(client.GetType(), client, true);
            }

            Unloaded += (o, e) => BulkDownloadViewModel.Disposal();
        }
	}
}
