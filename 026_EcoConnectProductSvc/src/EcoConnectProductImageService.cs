/*
 * Fetches one image product from a REST service as either an observation or a forecast, with an
 * optional start and end time, and returns it as a deserialized model or null on failure.
 * SetServerUri must run first, because it fills the static base address that the static getter
 * reads. Each call builds its own authenticated client, sends one GET, checks the response and
 * parses the JSON. Communication failures go to the inherited handler and other exceptions are
 * logged.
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
    public class EcoConnectProductImageService : MintakaServerClient
    {
        private static string _uri;
        private static string _version;
        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            // For uri "A" and restfulBaseUrl "B" this gives "A/B/products".
            _uri = uri + "/" + restfulBaseUrl + "/products";
        }

        public static async Task<ImageProduct> GetImageProduct(long productId, bool isObserved, DateTime? startDate, DateTime? endDate)
        {
            try
            {
                using (var client = ConstructHttpClient())
                {
                    // The flag picks the path prefix, so the path becomes
                    // "…/observation_images/{id}" or "…/forecast_images/{id}".
                    string uriProductType = isObserved ? "observation" : "forecast";
                    string url = GetFullUriWithStartAndEndTime($"{_uri}/{uriProductType}_images/{productId}", startDate, endDate);
                    var response = await client.GetAsync(url).ConfigureAwait(false);
                    await response.EnsureSuccessWithDetailAsync();
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // TypeNameHandling.Auto lets "$type" entries in the JSON pick the concrete
                    // class wherever the declared member type differs from it.
                    return JsonConvert.DeserializeObject<ImageProduct>(json, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore, TypeNameHandling = TypeNameHandling.Auto });
                }
            }
            catch (CommunicationException ex)
            {
                HandleCommonCommsException<EcoConnectProductImageService>(ex);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, $"Failed to get image product for productId: {productId}, startDate: {startDate}, endDate: {endDate}, isObserved:{isObserved}");
            }
            // Reached only from the catch blocks, so null means the request or the parse failed.
            return null;
        }

        private static HttpClient ConstructHttpClient()
        {
            var httpClient = new HttpClient();
            // Bearer is sent when the token is valid; otherwise Basic auth is built from the
            // Base64 of "UserName:Password" in the system code page.
            httpClient.DefaultRequestHeaders.Authorization = IsValidToken() 
                ? new AuthenticationHeaderValue("Bearer", TokenInfo.Token)
                : new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.Default.GetBytes(UserName + ":" + Password)));
            // Only JSON is accepted here, unlike the grouped-table client, which also accepts
            // plain text.
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");
            if (string.IsNullOrEmpty(_version))
            {
                // Computed lazily and then cached for the process in this class's own static
                // field.
                _version = $"ECD {Assembly.GetEntryAssembly()?.GetName().Version}";
            }   
            httpClient.DefaultRequestHeaders.Add("x-dalveno-app-id", _version);
            return httpClient;
        }
    }
}
