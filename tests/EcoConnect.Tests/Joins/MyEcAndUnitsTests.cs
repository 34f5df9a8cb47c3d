// A product added to My EcoConnect from the catalogue lands in a folder the folder tree lists, and
// a unit of another quantity is refused a conversion.
using CommonElements.UnitOfMeasure;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Joins;

[Collection(MintakaServerCollection.Name)]
public class MyEcAndUnitsTests
{
    public MyEcAndUnitsTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectMyEcService>();
    }

    [Fact]
    public async Task AProductAddedFromTheCatalogue_IsInAFolderTheTreeLists()
    {
        var myEc = new MyEcServiceDefaultImpl();
        var loaded = new TaskCompletionSource();
        myEc.Updated += (s, e) => loaded.TrySetResult();
        myEc.Initialise();
        await loaded.Task;
        TestServiceLocator.Register<IMyEcService>(myEc);

        await myEc.AddSystemProduct(new ProductSummary { ProductId = 3, Name = "Rainfall forecast images", ProductClass = "ArealForecastImageStream" });
        var tree = new MyEcTreeViewModel();
        tree.Initialise();
        tree.SelectRootCategory();
        var added = myEc.GetProductInfoByName("Rainfall forecast images");
        await myEc.DeleteProduct(added);

        Assert.Contains(tree.ChildrenOfSelectedCategory, folder => folder.CategoryId == added.CategoryId);
    }

    [Fact]
    public void ConvertingToAUnitOfAnotherQuantity_IsRefused()
    {
        var rainfall = UnitHelper.FindUnitByXmlName("RainfallMillimetre");

        Assert.Throws<ArgumentException>(() => rainfall.GetConverterTo(UnitHelper.FindUnitByXmlName("DistanceInch")));
    }
}
