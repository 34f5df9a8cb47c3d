/*
 * Sets up the WPF application before and during startup. The static constructor readies the
 * dispatcher helper. The instance constructor then shares a services object as an application
 * resource, builds the XAML, enables code-page encodings, hooks the app-domain error handler and
 * merges the skin and one theme. OnStartup finally runs the bootstrapper. Both error handlers get
 * the logging service through the service locator and swallow any failure of their own, so an
 * error before the locator is usable is silently dropped.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using FirstFloor.ModernUI.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnectDesktop.ServiceLookup;
using Dalveno.EcoConnect2.ECCommonServices.Logging;

namespace Dalveno.EcoConnectDesktop
{
    public partial class App
    {
        static App()
        {
            DispatcherHelper.Initialize();
        }

        public App()
        {
            FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
			var servicesManager = new ServicesManager();
            // Added under the ServicesManager key before InitializeComponent runs, so it is
            // already in the resources while the XAML is loaded.
            Current.Resources.Add("ServicesManager", servicesManager);
            InitializeComponent();

            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            
            LoadAppSkin();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var bootstraper = new Bootstrapper();
            bootstraper.Run();
        }

        private void LoadAppSkin()
        {
            var themeUri = "pack://application:,,,/EcoConnectDesktop;component/Skins/MainSkin.xaml";
            var resource = new ResourceDictionary {Source = new Uri(themeUri, UriKind.Absolute)};
            Application.Current.Resources.MergedDictionaries.Add(resource);

            // A missing or empty ThemeIndex setting leaves the first theme file selected.
            int index = 0;
            string indexValue = ConfigurationManager.AppSettings["ThemeIndex"];
            if (!String.IsNullOrEmpty(indexValue))
            {
                index = Convert.ToInt32(indexValue);
            }
            var themeFiles = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "*Theme.dll");
			if (themeFiles.Length == 0)
			{
				ModernDialog.ShowMessage("Cannot find a theme for the application.", "Error", MessageBoxButton.OK);
				// Shutdown is only requested, so the method returns at once to skip merging a
				// theme that does not exist.
				Current.Shutdown();
				return;
			}
            // An index past the end falls back to the first file; with two theme DLLs, a
            // ThemeIndex of 5 selects index 0.
            if (index > themeFiles.Length - 1)
            {
                index = 0;
            }
            var themeName = Path.GetFileNameWithoutExtension(themeFiles[index]);
            var themeResource = "pack://application:,,,/" + themeName + ";component/Theme.xaml";
            var resourceEx = new ResourceDictionary();
            resourceEx.Source = new Uri(themeResource, UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(resourceEx);
		}

	    private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
				loggingService?.LogError("CurrentDomain Exception: " + e.ExceptionObject);
			}
			catch (Exception)
			{
				// pass exception
			}
		}

		private void OnErrorGlobal(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			try
			{
				// Set first, so the exception counts as handled and the application keeps running
				// even if logging then fails.
				e.Handled = true;
				ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e.Exception, "DispatcherUnhandledException");
			}
			catch (Exception)
			{
			}
		}

    }
}
