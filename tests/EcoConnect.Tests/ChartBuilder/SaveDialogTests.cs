/*
 * Checks the duplicate-name flag of the chart builder's save dialog in both of its modes. For My
 * EC, the test waits for the service's first Updated event, registers the service, and only then
 * builds the dialog; the finally block unregisters it so later tests do not inherit it. For
 * templates, the descriptions fetched from the product service are passed to the dialog's
 * constructor.
 */
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect3.ECModChartBuilder.ViewModel;
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace EcoConnect.Tests.ChartBuilder;

// The save dialogs of the chart builder: the name typed is checked against the user's My EC
// products, or against the public visualisation templates, both from the server.
[Collection(MintakaServerCollection.Name)]
public class SaveDialogTests
{
    public SaveDialogTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectMyEcService>();
        fixture.Connect<EcoConnectProductService>();
    }

    [Fact]
    public async Task SaveToMyEc_FlagsANameTheUserAlreadyHas()
    {
        var service = new MyEcServiceDefaultImpl();
        var loaded = new TaskCompletionSource();
        // TrySetResult tolerates Updated being raised more than once.
        service.Updated += (s, e) => loaded.TrySetResult();
        service.Initialise();
        await loaded.Task;
        MintakaServerFixture.Register<IMyEcService>(service);
        try
        {
            var dialog = new SaveDialogViewModel { Name = "Alpha temperature" };
            // This name matches one of the user's saved products on the fixture server.
            Assert.True(dialog.NameAlreadyExists);

            dialog.Name = "A new chart";
            Assert.False(dialog.NameAlreadyExists);
            // A new name both clears the flag and enables OK.
            Assert.True(dialog.EnableOkButton);
        }
        finally
        {
            SimpleIoc.Default.Unregister<IMyEcService>();
        }
    }

    [Fact]
    public async Task SaveAsTemplate_FlagsAnExistingTemplateName()
    {
        var templates = await EcoConnectProductService.GetTemplateIdAndDescriptions();

        var dialog = new SaveDialogViewModel(templates.Values.ToList()) { Name = "Single stream line chart" };

        Assert.True(dialog.NameAlreadyExists);
        Assert.Equal("The current template already exists in Visual-Template.", dialog.AlreadyExistsMessage);
    }
}
