/*
 * Fetches one image by numeric ID from a REST endpoint whose address SetServerUri stores
 * statically, so that call must come before GetImageById. Each fetch builds a fresh HttpClient
 * that carries bearer or basic credentials, a PNG Accept header and a cached app ID header. It
 * then packs the body bytes and a Validity-Time header into an ImageModel. Any exception ends in a
 * null result rather than propagating.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using EcoConnectImageSvc.Models;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECWebServiceLocator;

namespace EcoConnectImageSvc
{
    public class EcoConnectImageService : MintakaServerClient
    {
        /// <summary>
        /// Shared by all instances and by the static fetch; for example, uri "srv" with base "rest"
        /// gives "srv/rest/images", and ID 42 is then requested at "srv/rest/images/42".
        /// </summary>
        private static string? _uri;
        private static string? _version;
        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            _uri = uri + "/" + restfulBaseUrl + "/images";
        }

        /// <summary>
        /// Get image given image ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static async Task<ImageModel?> GetImageById(long id)
        {
            try
            {
                using var client = ConstructHttpClient();

                using HttpResponseMessage response = await client.GetAsync($"{_uri}/{id}");

                await response.EnsureSuccessWithDetailAsync();

                // Only the first header value is kept. A missing header leaves null, which
                // Convert.ToDateTime turns into DateTime.MinValue, while an unparseable value
                // throws and is logged below.
                string? validityTime = response.Headers.TryGetValues("Validity-Time", out var validityValues) ? validityValues.FirstOrDefault() : null;

                var stream = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

                return new ImageModel()
                {
                    ImageId = id,
                    ImageData = stream,
                    ValidityTime = Convert.ToDateTime(validityTime)
                };
            }
            catch (CommunicationException ex)
            {
                // Communication failures go to the shared handler, and every other exception is
                // logged with the ID; both paths fall through to the null return.
                HandleCommonCommsException<EcoConnectImageService>(ex);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, $"Error getting image by ID:{id}");
            }

            return null;
        }

        private static HttpClient ConstructHttpClient()
        {
            // A new client is built per call and disposed by the caller's using declaration.
            var httpClient = new HttpClient();

            // Sets up native (or standard) authentication
            httpClient.DefaultRequestHeaders.Authorization = IsValidToken()
                ? new AuthenticationHeaderValue("Bearer", TokenInfo.Token)
                : new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.Default.GetBytes(UserName + ":" + Password)));

            httpClient.DefaultRequestHeaders.Add("Accept", "image/png");

            // Built once per process from the entry assembly version and reused by later clients.
            if (string.IsNullOrEmpty(_version))
            {
                _version = $"ECD {Assembly.GetEntryAssembly()?.GetName().Version}";
            }
            httpClient.DefaultRequestHeaders.Add("x-dalveno-app-id", _version);
            return httpClient;
        }

    }
}
