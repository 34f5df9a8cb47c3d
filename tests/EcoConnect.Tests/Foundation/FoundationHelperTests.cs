/*
 * Checks the foundation library's extension methods on HTTP responses, strings and month numbers,
 * with every input built in memory so no server is needed. A failed response must throw an
 * HttpRequestException that keeps both the status code and the response body, while a successful
 * one must not throw and must leave its body readable. Email and mobile checks must reject null
 * and malformed values, and month names and numbers must convert both ways.
 */
using System.Net;
using System.Net.Http;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Xunit;

namespace EcoConnect.Tests.Foundation;

public class FoundationHelperTests
{
    [Fact]
    public async Task EnsureSuccessWithDetail_FailedResponse_KeepsStatusAndBody()
    {
        var response = new HttpResponseMessage(HttpStatusCode.Unauthorized) { Content = new StringContent("token expired") };

        var ex = await Assert.ThrowsAsync<HttpRequestException>(() => response.EnsureSuccessWithDetailAsync());

        Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
        Assert.Contains("401 Unauthorized", ex.Message);
        Assert.Contains("token expired", ex.Message);
    }

    [Fact]
    public async Task EnsureSuccessWithDetail_Success_DoesNotThrowAndLeavesTheBody()
    {
        var response = new HttpResponseMessage(HttpStatusCode.Created) { Content = new StringContent("saved") };

        // Record.ExceptionAsync returns null when the call completes without throwing, and reading
        // the body afterwards shows the helper leaves the content readable.
        Assert.Null(await Record.ExceptionAsync(response.EnsureSuccessWithDetailAsync));
        Assert.Equal("saved", await response.Content.ReadAsStringAsync());
    }

    [Theory]
    [InlineData("jo.bloggs@example.org", true)]
    [InlineData("jo.bloggs@example", false)]
    [InlineData(null, false)]
    public void IsValidEmail(string email, bool valid) => Assert.Equal(valid, email.IsValidEmail());

    [Theory]
    [InlineData("+64 21 123 4567", true)]
    [InlineData("021-abc-4567", false)]
    [InlineData(null, false)]
    public void IsValidMobile(string mobile, bool valid) => Assert.Equal(valid, mobile.IsValidMobile());

    [Fact]
    public void MonthNameAndNumber_RoundTrip()
    {
        Assert.Equal("March", 3.GetMonthName());
        Assert.All(Enumerable.Range(1, 12), m => Assert.Equal(m, m.GetMonthName().GetMonthNumber()));
        // An unknown name gives 0, which lies outside the 1 to 12 range that the round trip above
        // covers.
        Assert.Equal(0, "Smarch".GetMonthNumber());
    }
}
