/*
 * Base of every REST service client: the server URI, the credentials and token shared by all
 * clients, the query-string helpers and the comms error path that tells listeners the connection
 * to the server is broken. The clients' HttpClient is the one below: a server that cannot be reached
 * gives a CommunicationException, which their catch blocks hand to HandleCommonCommsException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Model;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dalveno.EcoConnect2.ECWebServiceLocator
{
    public abstract class MintakaServerClient : IMintakaServerClient
    {
        public static string ServerUri { get; private set; }

        public static string RestfulBaseUrl { get; private set; }

        protected static string UserName { get; private set; }

        protected static string Password { get; private set; }

        protected static TokenInfo TokenInfo { get; private set; }

        private static readonly List<KeyValuePair<EventHandler, SynchronizationContext>> ConnectionBrokenListeners =
            new List<KeyValuePair<EventHandler, SynchronizationContext>>();

        /// <summary>
        /// Raised on the synchronization context each handler subscribed on (a window's handler on its UI
        /// thread), whatever thread the failed request ended on.
        /// </summary>
        public static event EventHandler ConnectionBrokenNotify
        {
            add { lock (ConnectionBrokenListeners) ConnectionBrokenListeners.Add(new KeyValuePair<EventHandler, SynchronizationContext>(value, SynchronizationContext.Current)); }
            remove
            {
                lock (ConnectionBrokenListeners)
                {
                    var index = ConnectionBrokenListeners.FindLastIndex(l => l.Key == value);
                    if (index >= 0) ConnectionBrokenListeners.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// The HttpClient every client creates (the name is found here before System.Net.Http's).
        /// </summary>
        protected class HttpClient : System.Net.Http.HttpClient
        {
            public HttpClient() : base(new BrokenConnectionHandler())
            {
            }
        }

        /// <summary>
        /// Turns a request that cannot reach the server (refused, unknown host) into a CommunicationException.
        /// </summary>
        private class BrokenConnectionHandler : DelegatingHandler
        {
            public BrokenConnectionHandler() : base(new HttpClientHandler())
            {
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                try
                {
                    return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    throw new CommunicationException(ex.Message, ex);
                }
            }
        }

        public virtual void SetServerUri(string uri, string restfulBaseUrl)
        {
            ServerUri = uri;
            RestfulBaseUrl = restfulBaseUrl;
        }

        public static void SetCredentials(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public static void SetToken(TokenInfo tokenInfo)
        {
            TokenInfo = tokenInfo;
        }

        protected static bool IsValidToken()
        {
            return !string.IsNullOrEmpty(TokenInfo?.Token) && TokenInfo.ExpiredOn > DateTime.Now;
        }

        protected static HttpClient ConstructHttpClient()
        {
            var reqClient = new HttpClient();
            reqClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            reqClient.DefaultRequestHeaders.Authorization = IsValidToken()
                ? new AuthenticationHeaderValue("Bearer", TokenInfo.Token)
                : new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.Default.GetBytes(UserName + ":" + Password)));
            reqClient.DefaultRequestHeaders.Add("x-dalveno-app-id", "ECD " + Assembly.GetEntryAssembly()?.GetName().Version);
            return reqClient;
        }

        private static readonly JsonSerializerSettings CamelCase = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }
        };

        /// <summary>
        /// Sends a request with an optional camelCase JSON body and reads the JSON answer. HTTP errors reach the
        /// caller; a broken connection is reported for <typeparamref name="TClient"/> and gives the default.
        /// </summary>
        protected static async Task<T> SendJsonAsync<TClient, T>(HttpMethod method, string requestUri, object body = null)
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
                HandleCommonCommsException<TClient>(cex);
            }
            return default;
        }

        protected static void HandleCommonCommsException<T>(CommunicationException ex)
        {
            ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, $"{typeof(T).Name}: connection to the server failed");
            KeyValuePair<EventHandler, SynchronizationContext>[] listeners;
            lock (ConnectionBrokenListeners) listeners = ConnectionBrokenListeners.ToArray();
            foreach (var listener in listeners)
            {
                if (listener.Value == null)
                    listener.Key(typeof(T), EventArgs.Empty);
                else
                    listener.Value.Post(_ => listener.Key(typeof(T), EventArgs.Empty), null);
            }
        }

        protected static string GetFullUri(string baseUri, Dictionary<string, object> queryItems)
        {
            var query = queryItems.Where(item => item.Value != null)
                .Select(item => item.Key + "=" + Uri.EscapeDataString(item.Value is DateTime time
                    ? time.ToUniversalTime().ToString("o")
                    : item.Value.ToString()));
            string queryString = string.Join("&", query);
            return queryString.Length == 0 ? baseUri : baseUri + "?" + queryString;
        }

        protected static string GetFullUriWithStartAndEndTime(string baseUri, DateTime? startDate, DateTime? endDate)
        {
            return GetFullUri(baseUri, new Dictionary<string, object> { { "startDate", startDate }, { "endDate", endDate } });
        }
    }
}
