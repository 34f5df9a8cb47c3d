/*
 * Client of the distribution list endpoints: the signed-in user's lists of one type, one list with
 * its recipients, and save (a list without an id is created). Errors reach the callers.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Dalveno.EcoConnect.Distribution.ServiceAdaptor
{
    /// <summary>
    /// All calls are static and share _uri, so they work only after SetServerUri has run on some
    /// instance.
    /// </summary>
    public class DistributionListService : MintakaServerClient
    {
        /// <summary>
        /// Shared by requests and responses: properties travel in camelCase, enums as their names
        /// (Template is sent as "Template"), and JSON members with no matching property are
        /// ignored.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            Converters = { new StringEnumConverter() },
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
        private static string _uri;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            // A server uri U and base path B give U/B/distributionlists; the field is static, so
            // the latest call sets it for every caller.
            _uri = uri + "/" + restfulBaseUrl + "/distributionlists";
        }

        public static Task<List<DistributionList>> GetDistributionLists(DistributionListType type)
        {
            // The enum is written by its name, so Report requests ?type=Report.
            return SendAsync<List<DistributionList>>(HttpMethod.Get, $"{_uri}?type={type}");
        }

        public static Task<DistributionList> GetDistributionList(long distributionListId)
        {
            return SendAsync<DistributionList>(HttpMethod.Get, $"{_uri}/{distributionListId}");
        }

        public static Task<DistributionList> SaveDistributionList(DistributionList list)
        {
            return SendAsync<DistributionList>(HttpMethod.Post, _uri, list);
        }

        private static async Task<T> SendAsync<T>(HttpMethod method, string requestUri, object body = null)
        {
            // A fresh client per request, disposed once the body has been read.
            using (var reqClient = ConstructHttpClient())
            {
                var request = new HttpRequestMessage(method, requestUri);
                // Only the save call passes a body; the GET requests go out without content.
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body, Settings), Encoding.UTF8, "application/json");
                }
                var response = await reqClient.SendAsync(request).ConfigureAwait(false);
                // The status is checked before the body is read or deserialised.
                await response.EnsureSuccessWithDetailAsync().ConfigureAwait(false);
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A body of "null" yields null, which GetDistributionListById turns into no
                // recipients.
                return JsonConvert.DeserializeObject<T>(json, Settings);
            }
        }
    }
}
