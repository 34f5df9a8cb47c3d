/*
 * Fetches the signed-in user's news items as JSON and turns them into NewsItemPack objects.
 * SetServerUri sets the static _uri and must run first. Each request uses a new client from
 * ConstructHttpClient, which carries credentials, a JSON Accept header and the cached app-id
 * header.
 */
using System;
using System.Net.Http;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Reflection;
using EcoConnectUserSvc.Models;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using Dalveno.EcoConnect2.ECCommonServices.Logging;

namespace EcoConnectUserSvc
{
    public class EcoConnectNewsService : MintakaServerClient
    {
        private static string _uri;
        private static string _version;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            _uri = uri + "/" + restfulBaseUrl + "/news";
        }

        public static async Task<NewsItemPack[]> GetUserNewsItemsAsync()
        {
            try
            {
                using var reqClient = ConstructHttpClient();
                var response = await reqClient.GetAsync(_uri);
                await response.EnsureSuccessWithDetailAsync();

                // Json.NET maps the JSON keys through the DataMember names on NewsItemPack.
                return JsonConvert.DeserializeObject<NewsItemPack[]>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception ex)
            {
                // Every failure, including a non-success status, is logged and then rethrown
                // unchanged.
                ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, "Error getting news items");
                throw;
            }
        }

        /// <summary>
        /// Create http client to the web endpoint
        /// </summary>
        /// <returns></returns>
        private static HttpClient ConstructHttpClient()
        {
            var reqClient = new HttpClient();
            // Sends Bearer when IsValidToken accepts the token. Otherwise it uses Basic auth: user
            // "u" with password "p" is sent as the Base64 of "u:p", encoded with Encoding.Default.
            reqClient.DefaultRequestHeaders.Authorization = IsValidToken()
                ? new AuthenticationHeaderValue("Bearer", TokenInfo.Token)
                : new AuthenticationHeaderValue(
                    "Basic",
                    Convert.ToBase64String(Encoding.Default.GetBytes(UserName + ":" + Password)));

            reqClient.DefaultRequestHeaders.Add("Accept", "application/json");
            if (string.IsNullOrEmpty(_version))
            {
                _version = $"ECD {Assembly.GetEntryAssembly()?.GetName().Version}";
            }
            reqClient.DefaultRequestHeaders.Add("x-dalveno-app-id", _version);

            return reqClient;
        }
    }
}
