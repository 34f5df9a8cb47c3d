/*
 * Configures the Prism bootstrap that App.OnStartup runs. It resolves MainWindow from the Unity
 * container as the shell and lists the feature modules in the catalog for Prism to load.
 * RegisterTypes adds no registrations of its own.
 */
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using Dalveno.EcoConnect2.Module.FwSys;
using DALVENO.EcoConnect3.Module.Chart;
using Dalveno.EcoConnect.Module.CompositeTableSys;
using Dalveno.EcoConnect2.Module.MapViewer;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using DALVENO.EcoConnect2.Module.Image;
using Dalveno.EcoConnect3.ECModAlertMgr;
using Dalveno.EcoConnect3.ECModBulkDownload;
using Dalveno.EcoConnect3.ECModChartBuilder;
using Dalveno.EcoConnect3.ECModReportManager;
using Dalveno.EcoConnect3.ECModTWShareTools;
using Dalveno.EcoConnect3.ECModTWGrassCuring;

namespace Dalveno.EcoConnectDesktop
{
	
    public class Bootstrapper : PrismBootstrapper
    {
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            
        }

        protected override DependencyObject CreateShell()
        {
            // Resolving through the container lets it supply MainWindow's constructor
            // dependencies.
            return Container.Resolve<MainWindow>();
        }

        /// <summary>
        /// Modules enter the catalog in the listed order.
        /// </summary>
        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<MapViewerModule>();
            moduleCatalog.AddModule<ChartModule>();
            moduleCatalog.AddModule<CompositeTableModule>();
            moduleCatalog.AddModule<FwSysModule>();
            moduleCatalog.AddModule<AlertMgrModule>();
            moduleCatalog.AddModule<ImageModule>();
            moduleCatalog.AddModule<BulkDownloadModule>();
            moduleCatalog.AddModule<ChartBuilderModule>();
            moduleCatalog.AddModule<GrassCuringModule>();   
            moduleCatalog.AddModule<ReportManagerModule>();
            moduleCatalog.AddModule<ShareToolsModule>();

            // The same catalog object is also registered in MVVM Light's default SimpleIoc
            // container, so code that resolves from that container instead of Prism's gets this
            // instance.
            SimpleIoc.Default.Register(() => moduleCatalog);
        }
    }
}
