/*
 * Fetches grouped product tables (forecast, observed, and one observed row) from a REST service,
 * returning each as a deserialized model or null on any failure. SetServerUri must run first,
 * because it fills the static base address that all three static getters read. Each getter builds
 * a fresh authenticated client, sends one GET keyed by product id and a UTC validity time, checks
 * the response and parses the JSON body. Exceptions never reach the caller: communication failures
 * go to the inherited handler and everything else is logged.
 */
using EcoConnectProductSvc.Models;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;

namespace EcoConnectProductSvc
{
    public class EcoConnectProductGroupTableService : MintakaServerClient
    {
        /// <summary>
        /// Static, so one SetServerUri call sets the address for every caller of the static
        /// getters; until it runs, the value is null and interpolates as an empty string.
        /// </summary>
        private static string _uri;
        private static string _version;
        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            // For uri "A" and restfulBaseUrl "B" this gives "A/B/groupedtable", and the getters
            // then append "/forecast/…" or "/observation/…".
            _uri = uri + "/" + restfulBaseUrl + "/groupedtable";
        }

        public static async Task<GroupedForecastProductTable> GetGroupedForecastProduct(long productId, DateTime validityTime)
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    // The time is converted to UTC and written in the round-trip "O" format, so
                    // the query carries an explicit offset no matter what the caller's DateTime
                    // kind is.
                    var response = await client.GetAsync($"{_uri}/forecast/{productId}?validityTime={validityTime.ToUniversalTime():O}").ConfigureAwait(false);
                    // The status is checked before the body is read, so an error response is not
                    // passed to the JSON parser.
                    await response.EnsureSuccessWithDetailAsync();
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Ignoring missing members means extra properties in the response are skipped
                    // instead of failing the parse.
                    return JsonConvert.DeserializeObject<GroupedForecastProductTable>(json, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                }
            }
            catch (CommunicationException ex)
            {
                HandleCommonCommsException<EcoConnectProductGroupTableService>(ex);
            }
            catch (Exception ex)
            {
                // The message logs the caller's original validityTime, not the UTC value that was
                // sent.
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, $"Error when getting grouped forecast product for productId: {productId}, validityTime: {validityTime}");
            }
            // Both catch branches fall through to here, so null stands for any failure, whether a
            // network error, bad status or bad JSON.
            return null;
        }

        public static async Task<GroupedTable> GetGroupedObservedProduct(long productId, DateTime validityTime)
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    var response = await client.GetAsync($"{_uri}/observation/{productId}?validityTime={validityTime.ToUniversalTime():O}").ConfigureAwait(false);
                    await response.EnsureSuccessWithDetailAsync();
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<GroupedTable>(json, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                }
            }
            catch (CommunicationException ex)
            {
                HandleCommonCommsException<EcoConnectProductGroupTableService>(ex);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, $"Error when getting grouped observed product for productId: {productId}, validityTime: {validityTime}");
            }
            return null;
        }

        public static async Task<GroupedTable> GetGroupedHourlyHistoryProduct(long productId, long rowId, DateTime validityTime)
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    // Same as the observed query, with the row id as an extra path segment before
                    // the query string.
                    var response = await client.GetAsync($"{_uri}/observation/{productId}/row/{rowId}?validityTime={validityTime.ToUniversalTime():O}").ConfigureAwait(false);
                    await response.EnsureSuccessWithDetailAsync();
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<GroupedTable>(json, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore });
                }
            }
            catch (CommunicationException ex)
            {
                HandleCommonCommsException<EcoConnectProductGroupTableService>(ex);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, $"Error when getting grouped hourly history product for productId: {productId}, rowId: {rowId}, validityTime: {validityTime}");
            }
            return null;
        }

        private static HttpClient ConstructHttpClient()
        {
            // A new client is built on each call and disposed by the caller's using block.
            var httpClient = new HttpClient();
            // A valid token is sent as Bearer; otherwise "UserName:Password" is encoded with
            // Encoding.Default (the system code page) and Base64 for Basic auth.
            httpClient.DefaultRequestHeaders.Authorization = IsValidToken()
                ? new AuthenticationHeaderValue("Bearer", TokenInfo.Token)
                : new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.Default.GetBytes(UserName + ":" + Password)));
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
            // A second Add on "Accept" appends to the header, so requests accept JSON and plain
            // text.
            httpClient.DefaultRequestHeaders.Add("Accept", "text/plain");
            // The version string is worked out once and cached; a null entry assembly still yields
            // the non-empty "ECD ", so no later call tries again.
            if (string.IsNullOrEmpty(_version))
            {
                _version = $"ECD {Assembly.GetEntryAssembly()?.GetName().Version}";
            }
            httpClient.DefaultRequestHeaders.Add("x-dalveno-app-id", _version);

            return httpClient;
        }
    }
}
