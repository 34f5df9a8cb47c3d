/*
 * Client of the workspace endpoints: list, get, save (an id of 0 creates), delete and publish to
 * other users. Errors reach the callers, which report them; only publishing answers false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECWebServiceLocator;

namespace Dalveno.EcoConnect.EcoConnectWorkspaceSvc
{
    public class EcoConnectWorkspaceService : MintakaServerClient
    {
        private static string _uri;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            _uri = uri + "/" + restfulBaseUrl + "/workspaces";
        }

        public static async Task<IEnumerable<WorkspaceHeader>> GetAllWorkspace()
        {
            return await SendAsync<List<WorkspaceHeader>>(HttpMethod.Get, _uri);
        }

        public static Task<Workspace> GetWorkspaceById(long id)
        {
            return SendAsync<Workspace>(HttpMethod.Get, $"{_uri}/{id}");
        }

        /// <summary>
        /// Returns the saved workspace, with its id filled in when it was new.
        /// </summary>
        public static Task<Workspace> SaveWorkspace(Workspace workspace)
        {
            return SendAsync<Workspace>(HttpMethod.Post, _uri, workspace);
        }

        public static Task DeleteWorkspace(long id)
        {
            return SendAsync<object>(HttpMethod.Delete, $"{_uri}/{id}");
        }

        public static async Task<bool> PublishWorkspace(long workspaceId, List<long> partyIds, bool sendNews)
        {
            try
            {
                return await SendAsync<bool>(HttpMethod.Post, $"{_uri}/{workspaceId}/publish", new { partyIds, sendNews });
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error when publishing workspace " + workspaceId);
            }
            return false;
        }

        private static Task<T> SendAsync<T>(HttpMethod method, string requestUri, object body = null)
        {
            return SendJsonAsync<EcoConnectWorkspaceService, T>(method, requestUri, body);
        }
    }
}
