/*
 * Tests the XML preprocessor that turns a visualisation template into chart XML by filling in its
 * parameters. The product tests let the preprocessor fetch the template named by
 * DefaultVisualisationId from the fixture's product service. The PreprocessTemplate tests pass
 * template text and a ParameterPackage directly. Each check searches the resulting XML for the
 * substituted attribute values.
 */
using System.Xml.Linq;
using ChartViewer.Preprocessor;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using Xunit;

namespace EcoConnect.Tests.Charts;

[Collection(MintakaServerCollection.Name)]
public class ChartTemplateTests
{
    private readonly MintakaServerFixture _fixture;

    public ChartTemplateTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        fixture.Connect<EcoConnectProductService>();
    }

    [Fact]
    public async Task GetProcessedTemplateForEcProduct_FillsInTheProductsParameters()
    {
        var product = new ProductSummary
        {
            ProductId = 1,
            Name = "Temperature forecast Alpha",
            Location = new Location { Name = "Alpha" },
            DefaultVisualisationId = 2
        };

        var xml = await new EcoConnectXmlPreprocessor().GetProcessedTemplateForEcProduct(product);

        // The caption joins the product name and the location name with "at".
        Assert.Contains("Caption=\"Temperature forecast Alpha at Alpha\"", xml);
        Assert.Contains("ProductId=\"1\"", xml);
        // The line colour and the empty axis label come from template 2 on the server, not from
        // the product.
        Assert.Contains("LineColour=\"#FF1E6FD9\"", xml);
        Assert.Contains("NumericPlotDependentAxis Key=\"axis1\" Label=\"\"", xml);
    }

    [Fact]
    public async Task GetProcessedTemplateForEcProduct_TheGrassCuringObservationsFromTheCatalogue_OpenTheirChartTemplate()
    {
        // Product 7 is taken from a catalogue loaded from the fixture, not built by hand.
        var product = (await LiveCatalogue.LoadAsync(_fixture)).GetProductSummary(7);

        var xml = await new EcoConnectXmlPreprocessor().GetProcessedTemplateForEcProduct(product);

        Assert.Contains("ProductId=\"7\"", xml);
    }

    [Fact]
    public async Task GetProcessedTemplateForEcProduct_ACompositeProductGivesEachContainedProductByItsMnemonic()
    {
        const string template = "<BandedChart><Series Forecast=\"{ECP_temp}\" Observed=\"{ECP_obs}\" />" +
                                "<InputParams><InputParam Key=\"ECP_temp\" Type=\"Composite\" /><InputParam Key=\"ECP_obs\" Type=\"Composite\" /></InputParams></BandedChart>";
        // Saves a new template on the server, then looks up its id by description to use as the
        // composite's default visualisation.
        await EcoConnectProductService.SaveVisualizationTemplate("Composite by mnemonic", template, null);
        var composite = new CompositeProductSummary
        {
            ProductId = 9,
            Name = "Alpha station",
            DefaultVisualisationId = (await EcoConnectProductService.GetTemplateIdAndDescriptions()).Single(t => t.Value == "Composite by mnemonic").Key,
            ContainedProducts = new List<ContainedProduct>
            {
                new ContainedProduct { Mnemonic = "temp", Summary = new ProductSummary { ProductId = 1 } },
                new ContainedProduct { Mnemonic = "obs", Summary = new ProductSummary { ProductId = 2 } }
            }
        };

        var xml = await new EcoConnectXmlPreprocessor().GetProcessedTemplateForEcProduct(composite);

        // Each {ECP_...} placeholder becomes the id of the contained product with that mnemonic:
        // temp gives 1 and obs gives 2.
        Assert.Contains("<Series Forecast=\"1\" Observed=\"2\" />", xml);
    }

    [Fact]
    public void PreprocessTemplate_ReadsTheParametersOfATemplateSavedFromAChart()
    {
        // A template saved from a chart lists its parameters under InputParamList.
        const string template = "<BandedChart><ChartHeader Caption=\"{ProductName} {Units}{Note}\" />" +
                                "<InputParamList><InputParam Key=\"ProductName\" Default=\"{null}\" Optional=\"false\" />" +
                                "<InputParam Key=\"Units\" Default=\"mm\" Optional=\"false\" />" +
                                "<InputParam Key=\"Note\" Default=\"{null}\" Optional=\"true\" /></InputParamList></BandedChart>";
        var parameters = new ParameterPackage();
        parameters.AddParameter("ProductName", "Rain");

        var xml = new EcoConnectXmlPreprocessor().PreprocessTemplate(template, parameters, new ProductSummary());

        // ProductName takes the given value, Units falls back to its default of mm, and the
        // optional Note with a {null} default becomes empty, giving "Rain mm".
        Assert.Contains("Caption=\"Rain mm\"", xml);
    }

    [Fact]
    public void PreprocessTemplate_LeavesATemplateWithoutParametersAsItIs()
    {
        const string template = "<BandedChart><ChartHeader Caption=\"Rain\" /></BandedChart>";

        // The output is the exact input text, with no reformatting.
        Assert.Equal(template, new EcoConnectXmlPreprocessor().PreprocessTemplate(template, new ParameterPackage(), new ProductSummary()));
    }

    [Fact]
    public void PreprocessTemplate_EscapesAValueThatHoldsXmlCharacters()
    {
        const string template = "<BandedChart><ChartHeader Caption=\"{ProductName}\" />" +
                                "<InputParams><InputParam Key=\"ProductName\" Optional=\"false\" /></InputParams></BandedChart>";
        var parameters = new ParameterPackage();
        parameters.AddParameter("ProductName", "Rain & <snow>");

        var xml = new EcoConnectXmlPreprocessor().PreprocessTemplate(template, parameters, new ProductSummary());

        // Parsing the output and reading the attribute gives back the raw value, which works only
        // if & and < were escaped when written.
        Assert.Equal("Rain & <snow>", XElement.Parse(xml).Element("ChartHeader").Attribute("Caption").Value);
    }
}
