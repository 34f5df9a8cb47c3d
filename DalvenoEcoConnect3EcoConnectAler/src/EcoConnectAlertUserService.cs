/*
 * Client of the alert endpoints: the active events, one event, acknowledging (saving) an event,
 * and the alert definitions with the recipients each one notifies (list, one, save, delete).
 * Errors reach the callers, which log them or show them.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;

namespace Dalveno.EcoConnect3.EcoConnectAlertSvc
{
    public class EcoConnectAlertUserService : MintakaServerClient
    {
        private static string _uri;

        public override void SetServerUri(string uri, string restfulBaseUrl)
        {
            base.SetServerUri(uri, restfulBaseUrl);
            _uri = uri + "/" + restfulBaseUrl + "/alerts";
        }

        public static Task<List<AlertEvent>> GetActiveAlertEvents()
        {
            return SendAsync<List<AlertEvent>>(HttpMethod.Get, _uri + "/events/active");
        }

        public static Task<AlertEvent> GetAlertEvent(long eventId)
        {
            return SendAsync<AlertEvent>(HttpMethod.Get, $"{_uri}/events/{eventId}");
        }

        public static Task SaveAlertEvent(AlertEvent alertEvent)
        {
            return SendAsync<object>(HttpMethod.Put, $"{_uri}/events/{alertEvent.EventId}", alertEvent);
        }

        public static Task<AlertDefinition> GetAlertDefinition(long id)
        {
            return SendAsync<AlertDefinition>(HttpMethod.Get, $"{_uri}/definitions/{id}");
        }

        /// <summary>
        /// Each item holds a "definition" and its "recipients"; T is the caller's pairing of the two.
        /// </summary>
        public static Task<List<T>> GetAlertDefinitions<T>()
        {
            return SendAsync<List<T>>(HttpMethod.Get, _uri + "/definitions");
        }

        /// <summary>
        /// Saves the definition with its recipients; an id of 0 creates it. Returns the saved id.
        /// </summary>
        public static Task<long?> SaveAlertDefinition(AlertDefinition definition, List<RecipientModel> recipients)
        {
            return SendAsync<long?>(HttpMethod.Post, _uri + "/definitions", new { definition, recipients });
        }

        public static Task DeleteAlertDefinition(long id)
        {
            return SendAsync<object>(HttpMethod.Delete, $"{_uri}/definitions/{id}");
        }

        private static Task<T> SendAsync<T>(HttpMethod method, string requestUri, object body = null)
        {
            return SendJsonAsync<EcoConnectAlertUserService, T>(method, requestUri, body);
        }
    }
}
