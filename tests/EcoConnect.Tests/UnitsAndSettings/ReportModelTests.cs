/*
 * Round-trips a ReportModel through text: ToString writes its four fields, and Parser on a fresh
 * model must read back the same id, name, report string and error text.
 */
using Dalveno.EcoConnect.ReportServiceCommon;
using Xunit;

namespace EcoConnect.Tests.UnitsAndSettings;

public class ReportModelTests
{
    [Fact]
    public void ParserReadsWhatToStringWrites()
    {
        var sent = new ReportModel { TemplateId = 42, TemplateName = "Daily fire", ReportInString = "JVBERi0xLjQ=", ErrorMessages = "none" };
        var received = new ReportModel();

        received.Parser(sent.ToString());

        Assert.Equal((42L, "Daily fire", "JVBERi0xLjQ=", "none"), (received.TemplateId, received.TemplateName, received.ReportInString, received.ErrorMessages));
    }
}
