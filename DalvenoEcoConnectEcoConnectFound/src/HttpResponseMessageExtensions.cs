/*
 * Fails an HTTP call with the server's own detail: a non-success response becomes an
 * HttpRequestException that keeps the status code and whose message reads
 * "<code> <reason>: <body>", e.g. "401 Unauthorized: token expired".
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalveno.EcoConnect.EcoConnectFoundation
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task EnsureSuccessWithDetailAsync(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
                return;

            var body = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var message = $"{(int)response.StatusCode} {response.ReasonPhrase ?? response.StatusCode.ToString()}: {body}";
            throw new HttpRequestException(message, null, response.StatusCode);
        }
    }
}
