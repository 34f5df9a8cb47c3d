/*
 * Client of the bulk download endpoints: send a request (the new task id, or null when it
 * failed), read one task, and search the tasks created in a period.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc.Models;

namespace Dalveno.EcoConnect3.EcoConnectBulkTaskSvc
{
    /// <summary>
    /// Every method here is static and returns the server's reply deserialised into T, so callers
    /// need no instance once the base uri is set.
    /// </summary>
    public class EcoConnectBulkTaskService : MintakaServerClient
    {
        /// <summary>
        /// Static, so the latest SetServerUri call on any instance sets the base for every static
        /// call; until then it is null.
        /// </summary>
        private static string _uri;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            // For uri "server" and restfulBaseUrl "rest" this gives "server/rest/bulktasks".
            _uri = uri + "/" + restfulBaseUrl + "/bulktasks";
        }

        /// <summary>
        /// Unlike the two readers below, this catches any exception and logs it, so a failed send
        /// reaches the caller only as null.
        /// </summary>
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
            // Both keys are added even when their value is null, and GetFullUri builds the request
            // from them and the base uri.
            var queryItems = new Dictionary<string, object>
            {
                {"startTime", start},
                {"endTime", end}
            };
            return SendAsync<List<BulkTaskInfoModel>>(HttpMethod.Get, GetFullUri(_uri, queryItems));
        }

        /// <summary>
        /// Every request goes through SendJsonAsync typed with this class; the two readers send no
        /// body.
        /// </summary>
        private static Task<T> SendAsync<T>(HttpMethod method, string requestUri, object body = null)
        {
            return SendJsonAsync<EcoConnectBulkTaskService, T>(method, requestUri, body);
        }
    }
}
