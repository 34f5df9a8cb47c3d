/*
 * Checks the default product action service and the default logging service without using the
 * local server. A small viewer module registered for the class cstChart lets the action tests see
 * which module and actions a class resolves to, and how an unregistered class is handled. The
 * logging test points LogFileLocation at a fresh temp file, writes one line and flushes Serilog's
 * static logger. It then matches the line's format, restores the setting and deletes the file.
 */
using System.Configuration;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Serilog;
using Xunit;

namespace EcoConnect.Tests.Foundation;

public class CommonServicesTests
{
    /// <summary>
    /// A minimal IProductViewerModule: it supports only cstChart, builds no views or previewers,
    /// and returns the given state when reconstituting.
    /// </summary>
    private class ViewerModule : IProductViewerModule
    {
        public List<string> GetSupportedProductClasses() => new() { "cstChart" };
        public IProductViewer BuildView(string contentClass, string contentState) => null;
        public IProductPreviewer BuildPreviewer(string productClass) => null;
        public string BuildNewInstanceState(ProductActionItem productActionItem) => "state";
        public string BuildReconstitudedInstanceState(ProductActionItem actionItem, string state) => state;
    }

    [Fact]
    public void ProductActionService_ResolvesViewerRegisteredForClass()
    {
        var service = new DefaultProductActionService();
        var module = new ViewerModule();
        var open = new ProductAction { ProductClass = "cstChart", ActionKey = ProductActionKey.Open };
        service.RegisterProductClass("cstChart", "icon.png", new List<ProductAction> { open }, module);

        Assert.Same(module, service.GetViewerModuleForClass("cstChart"));
        Assert.Equal(ProductActionKey.Open, service.GetProductClassActions("cstChart").Single().ActionKey);
    }

    [Fact]
    public void ProductActionService_UnknownClass_ThrowsOnLookupAndFailsAction()
    {
        var service = new DefaultProductActionService();
        service.RegisterProductClass("cstChart", null, new List<ProductAction>(), new ViewerModule());

        // An unregistered class throws on lookup, whereas ExecuteAction reports the same case by
        // returning false.
        Assert.ThrowsAny<Exception>(() => service.GetViewerModuleForClass("cstImage"));
        var item = new ProductActionItem { Action = new ProductAction { ProductClass = "cstImage" } };
        Assert.False(service.ExecuteAction(item, true));
    }

    [Fact]
    public void LoggingService_WritesLineToConfiguredFile()
    {
        var path = Path.Combine(Path.GetTempPath(), $"ec-log-{Guid.NewGuid():N}.txt");
        var saved = ConfigurationManager.AppSettings["LogFileLocation"];
        ConfigurationManager.AppSettings["LogFileLocation"] = path;
        try
        {
            new LoggingServiceDefaultImpl().LogInfo("catalogue loaded");
            // Closes and flushes Serilog's static Log.Logger, so the line is in the file before it
            // is read.
            Log.CloseAndFlush();

            // The expected line starts with the level tag, then a date and time, a dash and the
            // message.
            Assert.Matches(@"^\[INF\] \d{4}-\d\d-\d\d [\d:.]+ - catalogue loaded", File.ReadAllText(path));
        }
        finally
        {
            ConfigurationManager.AppSettings["LogFileLocation"] = saved;
            File.Delete(path);
        }
    }
}
