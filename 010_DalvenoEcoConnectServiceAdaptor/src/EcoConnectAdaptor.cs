/*
 * Drives server-side PDF report generation. A lazily created shared instance logs in with
 * configured credentials, registers the web service clients and the product catalogue service, and
 * loads modules from a module catalogue. It counts as ready only once the catalogue raises its
 * update event. GenerateReport waits for that flag, fetches the published template, runs a report
 * engine that writes a uniquely named PDF under the report folder, and hands the file back as
 * Base64 through OnReportCompleted, so Login must run before any report can finish. Old PDFs in
 * the report folder are purged in the background at most once every three days.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect.Initializer;
using Dalveno.EcoConnect.ReportServiceCommon;
using Dalveno.EcoConnect2.CatalogueService;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.ECModReportManager.Model;
using Dalveno.EcoConnect3.ECModReportManager.Report;
using Dalveno.EcoConnect3.EcoConnectReportSvc.Models;

namespace Dalveno.EcoConnect.ServiceAdaptor;

public class EcoConnectAdaptor
{
    /// <summary>
    /// Shared instance created on the first GetInstance call; every caller then works on the same
    /// fields, readiness flag and retry counter.
    /// </summary>
    private static EcoConnectAdaptor _adapter;

    private ILoggingService _logging;
    /// <summary>
    /// Resolved once at type initialisation: the folder named by the ReportFilePath setting, or
    /// "Reports" relative to the working directory, is created if absent, and its full path gets a
    /// trailing separator so file names can be appended directly.
    /// </summary>
    private static readonly string ReportFilePath = Directory.CreateDirectory(
        System.Configuration.ConfigurationManager.AppSettings["ReportFilePath"] ?? "Reports").FullName + Path.DirectorySeparatorChar;
    private string _userName;
    private string _password;
    /// <summary>
    /// Static, so the cleanup interval checked in CheckSystemUpdate spans all calls in the process.
    /// </summary>
    private static DateTime? _lastCheckTime;
    /// <summary>
    /// Counts 401 retries across the recursive Login calls; it is never reset, so the limit of two
    /// holds for the life of the instance.
    /// </summary>
    private int _retryLogin;
    private const int MaxRetryLogin = 2;
    private const int DelayInMinutes = 5;

    public static EcoConnectAdaptor GetInstance()
    {
        // The initializer reads the logger and the app settings only when the instance is first
        // built; later changes to the settings are not picked up.
        return _adapter ??= new EcoConnectAdaptor
        {
            _logging = ServiceLocator.Current.GetInstance<ILoggingService>(),
            _userName = System.Configuration.ConfigurationManager.AppSettings["ReportServiceUsername"],
            _password = System.Configuration.ConfigurationManager.AppSettings["ReportServicePassword"]
        };
    }

    /// <summary>
    /// Set only by OnCatalogUpdated and cleared by RefreshCatalog; GenerateReport spins on it, and
    /// Login skips all work while it is true.
    /// </summary>
    private bool IsInitialised { get; set; }

    public ObservableCollection<BaseModel> Models { get; set; }
    public EventHandler<ReportComplatedEventArgs> OnReportCompleted { get; set; }

    public async Task Login()
    {
        try
        {
            // Once the catalogue has reported itself loaded, further logins do nothing.
            if (IsInitialised) return;
            _logging?.LogInfo("Start login...");
            // Both values are replaced together when either setting is missing or empty.
            if (string.IsNullOrEmpty(_userName) || string.IsNullOrEmpty(_password))
            {
                _userName = "report-user";
                _password = "<password>";
            }

            // The loader supplies the server endpoint and REST base that the credential manager
            // needs before it can authenticate.
            var loader = new ServerSpecificationLoader();
            loader.Initialise();

            var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
            credentialManager.MintakaServerUri = loader.CurrentServerEndpoint.Uri;
            credentialManager.ServerShortName = loader.CurrentServerEndpoint.ShortName;
            credentialManager.RestfulBaseUri = loader.RestfulBaseUri;
            credentialManager.RunFromServer = true;
            await credentialManager.Authenticate(_userName, _password);
            _logging?.LogInfo("Login completed");

            // Runs only after authentication succeeds, since the clients and catalogue it sets up
            // talk to the server.
            InitialPostService();
        }
        catch (HttpRequestException ex)
        {
            // Only a 401 with retries left is retried: after a five-minute wait Login calls
            // itself, so a third 401 in a row, or any other HTTP failure, ends the process with
            // exit code 1. Exceptions other than HttpRequestException propagate to the caller.
            if (ex.Message.Contains("401 Unauthorized") && _retryLogin < MaxRetryLogin)
            {
                _retryLogin++;
                _logging?.LogException(ex,
                    $"Authentication failed with 401 Unauthorized. Attempt {_retryLogin} of {MaxRetryLogin}. Retrying after {DelayInMinutes} minutes delay.");
                await Task.Delay(TimeSpan.FromMinutes(DelayInMinutes));
                await Login();
            }
            else
            {
                _logging?.LogException(ex, "Failed to login after multiple attempts, shutting down...");
                Environment.Exit(1);
            }
        }
    }

    public async void GenerateReport(long templateId)
    {
        _logging?.LogInfo("Checking system....");
        // Starts the background PDF cleanup, when due, before the wait below.
        CheckSystemUpdate();
        // Blocks the calling thread in half-second steps until the catalogue update event has
        // fired; if it never fires, the method never continues.
        while (!IsInitialised)
        {
            Thread.Sleep(500);
        }

        _logging?.LogInfo($"[{templateId}] - Start generating report ...");
        var adaptor = ReportServiceAdaptor.GetInstance();
        var reportModel = new ReportModel { TemplateId = templateId };
        try
        {
            var reportTemplate = await adaptor.GetPublishedTemplateAsAdmin(templateId);
            // The file name is the hexadecimal form of a time-and-template hash, so a hash of 255
            // gives FF.pdf; negative hashes print as eight hex digits.
            var pdfName = $"{GetCombinationHashCode(templateId):X}.pdf";
            var filePath = ReportFilePath + pdfName;
            var engine = new ReportEngine(filePath);
            engine.RunAsServer = true;
            // The result is delivered only through this callback when the engine finishes. On
            // success the whole PDF is read back and sent as a Base64 string, otherwise the string
            // "Error"; in both cases the engine's messages are joined by newlines.
            engine.OnCompleted = (sender, args) =>
            {
                reportModel.TemplateName = reportTemplate.TemplateName;
                if (args.IsSuccessful)
                {
                    var byteArray = File.ReadAllBytes(filePath);
                    var reportInString = Convert.ToBase64String(byteArray);
                    reportModel.ReportInString = reportInString;
                    _logging?.LogInfo($"[{templateId}] - Report done!");
                }
                else
                {
                    reportModel.ReportInString = "Error";
                }

                reportModel.ErrorMessages = string.Join('\n', args.ErrorMessages.ToArray());
                OnReportCompleted?.Invoke(this, new ReportComplatedEventArgs(reportModel));
            };
            var template =
                SerializerHelper.Deserialize<ReportDocumentTemplate>(reportTemplate?.Template);
            // Not awaited, so the method returns once generation has started, and the outcome
            // arrives through OnCompleted.
            engine.GenerateReportAsync(template);
        }
        catch (Exception e)
        {
            // Failures before the engine starts, such as fetching or deserialising the template,
            // go out through the same event with "Error" and the exception message, so listeners
            // receive a completion either way.
            _logging?.LogException(e, $"[{templateId}] - Error generating report");
            reportModel.ReportInString = "Error";
            reportModel.ErrorMessages = e.Message;
            OnReportCompleted?.Invoke(this, new ReportComplatedEventArgs(reportModel));
        }
    }

    private int GetCombinationHashCode(long templateId)
    {
        // Adds the hash of the current time to the hash of the id; int addition wraps on overflow,
        // so the result may be negative. For an id such as 42 the id hash is 42.
        return DateTime.Now.GetHashCode() + templateId.GetHashCode();
    }


    private void InitialPostService()
    {
        _logging?.LogInfo("Initial product catalogue web service...");
        var locator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
        if (locator == null) throw new Exception("No web service module locator found.");
        // Each client is reused when the locator already holds one, and otherwise created and
        // registered, so repeated calls add no duplicates; the same pattern repeats for the
        // remaining clients below.
        if (locator.FindModule<EcoConnectCatSvc.EcoConnectCatalogueService>() is not IMintakaServerClient catClient)
        {
            catClient = new EcoConnectCatSvc.EcoConnectCatalogueService();
            locator.RegisterModule(catClient.GetType(), catClient, true);
        }

        _logging?.LogInfo("Register catalogue service and initialise...");
        if (!SimpleIoc.Default.IsRegistered<IProductCatalogueService>())
        {
            SimpleIoc.Default.Register<IProductCatalogueService>(() => new CatalogueServiceImpl(), true);
        }

        // If the registered catalogue service is another implementation, the method stops here: no
        // further clients or modules are set up, and IsInitialised is not set through this path.
        if (ServiceLocator.Current.GetInstance<IProductCatalogueService>() is not CatalogueServiceImpl catService)
        {
            return;
        }

        if (!catService.IsInitialised)
        {
            catService.Initialise(true);
        }

        // This subscription is what eventually sets IsInitialised; the handler removes itself
        // after the first event.
        catService.CatalogueUpdated += OnCatalogUpdated;


        if (locator.FindModule<EcoConnectProductSvc.EcoConnectProductService>() is not IMintakaServerClient
            productClient)
        {
            productClient = new EcoConnectProductSvc.EcoConnectProductService();
            locator.RegisterModule(productClient.GetType(), productClient, true);
        }

        if (locator.FindModule<EcoConnectProductSvc.EcoConnectProductImageService>() is not IMintakaServerClient
            productImageClient)
        {
            productImageClient = new EcoConnectProductSvc.EcoConnectProductImageService();
            locator.RegisterModule(productImageClient.GetType(), productImageClient, true);
        }

        if (locator.FindModule<EcoConnectImageSvc.EcoConnectImageService>() is not IMintakaServerClient webImageClient)
        {
            webImageClient = new EcoConnectImageSvc.EcoConnectImageService();
            locator.RegisterModule(webImageClient.GetType(), webImageClient, true);
        }

        if (locator.FindModule<EcoConnectProductSvc.EcoConnectProductGroupTableService>() is not IMintakaServerClient
            productGroupTableClient)
        {
            productGroupTableClient = new EcoConnectProductSvc.EcoConnectProductGroupTableService();
            locator.RegisterModule(productGroupTableClient.GetType(), productGroupTableClient, true);
        }


        if (locator.FindModule<EcoConnectMyEcService>() is not IMintakaServerClient myEcClient)
        {
            myEcClient = new EcoConnectMyEcService();
            locator.RegisterModule(myEcClient.GetType(), myEcClient, true);
        }


        _logging?.LogInfo("Preparing modules...");
        PrepareDynamicModules();
        _logging?.LogInfo(".. modules done");
    }

    private void PrepareDynamicModules()
    {
        // Register IProductAction services, if not done already
        if (!SimpleIoc.Default.IsRegistered<IProductActionService>())
        {
            SimpleIoc.Default.Register<IProductActionService>(() => new DefaultProductActionService(), true);
        }

        // Check if services do exist with the container, if not
        // Then we look for modules using directory module binary and load modules
        IModuleCatalog mCat = null;
        try
        {
            mCat = ServiceLocator.Current.GetInstance<IModuleCatalog>();
        }
        catch (Exception)
        {
            // Ignored. Basically if no module catalog loaded, it will
            // break, thus the try/catch is placed here.
        }

        if (mCat == null)
        {
            var modulePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Falls back to a catalogue that scans the executing assembly's folder, and
            // initialises it so its Modules list is populated.
            SimpleIoc.Default.Register<IModuleCatalog>(() => new DirectoryModuleCatalog { ModulePath = modulePath }, true);
            mCat = ServiceLocator.Current.GetInstance<IModuleCatalog>();
            mCat.Initialize();
        }

        // Iterates a copied list. Each module type is loaded by name, created through its
        // parameterless constructor and initialised, and a failure in one module is logged without
        // stopping the others.
        foreach (var m in mCat.Modules.ToList())
        {
            try
            {
                var type = Type.GetType(m.ModuleType);
                if (type == null)
                    throw new Exception("Error initialising module: " + m.ModuleType);
                var module = (IModule)Activator.CreateInstance(type);
                module.Initialize();
            }
            catch (Exception ex)
            {
                _logging?.LogException(ex, "Error loading a module.");
            }
        }
    }

    /// <summary>
    /// Releases the readiness wait in GenerateReport; unsubscribing keeps a later refresh from
    /// leaving two handlers attached.
    /// </summary>
    private void OnCatalogUpdated(object sender, EventArgs e)
    {
        // remove event handler
        if (sender is CatalogueServiceImpl catService)
        {
            catService.CatalogueUpdated -= OnCatalogUpdated;
        }

        _logging?.LogInfo(".. Catalogue initialized");
        // need to set product catalogue is loaded!
        IsInitialised = true;
    }

    private void CheckAndDeleteOldPdfFiles()
    {
        _logging?.LogInfo("Start checking old pdf files...");
        var di = new DirectoryInfo(ReportFilePath);
        var allFiles = di.GetFiles("*.pdf").ToList();
        // Compares calendar dates only: with today as day 10, a file created on day 8 (difference
        // 2) is deleted, while one from day 9 (difference 1) is kept.
        var oldFiles = allFiles.Where(f => DateTime.Now.Date.Subtract(f.CreationTime.Date).TotalDays > 1).ToList();
        _logging?.LogInfo($"Found {oldFiles.Count} old pdf files");
        foreach (var fileInfo in oldFiles)
        {
            File.Delete(fileInfo.FullName);
        }

        _logging?.LogInfo("Old PDF files have been deleted");
    }

    private void RefreshCatalog()
    {
        _logging.LogInfo("Start refresh catalog...");
        // Clears readiness before refreshing, so GenerateReport waits until the refreshed
        // catalogue raises its update event again.
        IsInitialised = false;
        if (ServiceLocator.Current.GetInstance<IProductCatalogueService>() is CatalogueServiceImpl catService)
        {
            catService.CatalogueUpdated += OnCatalogUpdated;
            catService.RefreshFromServer();
        }
    }

    private void CheckSystemUpdate()
    {
        // Cleanup runs on the first call and afterwards only when more than three days have passed
        // since the last scheduled run; the timestamp is taken when the run is scheduled, not when
        // it finishes.
        if (_lastCheckTime is null || DateTime.Now.Subtract(_lastCheckTime.Value).TotalDays > 3)
        {
            // Runs on a task so file deletion does not hold up report generation.
            Task.Factory.StartNew(CheckAndDeleteOldPdfFiles);
            _lastCheckTime = DateTime.Now;
        }
    }
}
