/*
 * Client of the bulk download endpoints: send a request (the new task id, or null when it
 * failed), read one task, and search the tasks created in a period.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dalveno.EcoConnect3.EcoConnectBulkTaskSvc
{
    public class EcoConnectBulkTaskService : MintakaServerClient
    {
        private static readonly JsonSerializerSettings CamelCase = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }
        };
        private static string _uri;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            _uri = uri + "/" + restfulBaseUrl + "/bulktasks";
        }

        public static async Task<long?> SendBulkTaskRequest(BulkTaskRequestModel request)
        {
            try
            {
                return await SendAsync<long?>(HttpMethod.Post, _uri, request);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error when sending bulk task request");
            }
            return null;
        }

        public static Task<BulkTaskInfoModel> GetBulkTaskInfoById(long taskId)
        {
            return SendAsync<BulkTaskInfoModel>(HttpMethod.Get, $"{_uri}/{taskId}");
        }

        public static Task<List<BulkTaskInfoModel>> GetBulkTaskInfos(DateTime? start, DateTime? end)
        {
            var queryItems = new Dictionary<string, object>
            {
                {"startTime", start},
                {"endTime", end}
            };
            return SendAsync<List<BulkTaskInfoModel>>(HttpMethod.Get, GetFullUri(_uri, queryItems));
        }

        private static async Task<T> SendAsync<T>(HttpMethod method, string requestUri, object body = null)
        {
            try
            {
                using (var reqClient = ConstructHttpClient())
                {
                    var request = new HttpRequestMessage(method, requestUri);
                    if (body != null)
                    {
                        request.Content = new StringContent(JsonConvert.SerializeObject(body, CamelCase), Encoding.UTF8, "application/json");
                    }
                    var responseFromServer = await reqClient.SendAsync(request).ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();

                    var json = await responseFromServer.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });
                }
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectBulkTaskService>(cex);
            }
            return default;
        }
    }
}
