/*
 * Reads and updates the signed-in user's account through the users endpoints: the user's details
 * and party id, the full user list, capabilities, and password changes. Every call builds its
 * address from the static _uri that SetServerUri sets. Every call gets a new client from
 * ConstructHttpClient, which chooses Bearer or Basic credentials from the inherited token and
 * login state. GetSystemUserList builds on GetAllSystemUsers, turning each user into a
 * RecipientModel. Communication exceptions go to HandleCommonCommsException, after which the
 * method returns its fallback value; two methods also log and rethrow any other exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Newtonsoft.Json;

namespace EcoConnectUserSvc
{
    /// <summary>
    /// Eco Connect service provides for channel methods for http calls. 
    /// </summary>
    public class EcoConnectUserService : MintakaServerClient
    {
        private static string _uri;
        private static string _version;

        public override void SetServerUri(string uri,string restfulBaseUrl)
        {
            base.SetServerUri(uri,restfulBaseUrl);
            // Thanks to the trailing slash, callers append "details", "capabilities" or "password"
            // directly, while GetAllSystemUsers requests _uri itself.
            _uri= uri+"/"+restfulBaseUrl + "/users/";
        }
        
        public static async Task<long?> GetMyPartyId()
        {
            // Starts at 0, not null, so if the call fails and HandleCommonCommsException returns,
            // the caller gets 0.
            long? partyId = 0;
            try
            {
                using (var reqClient = ConstructHttpClient())
                {
                    var responseFromServer = await reqClient.GetAsync(_uri + "details").ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();

                    var json = await responseFromServer.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // With MissingMemberHandling.Ignore, fields that User does not declare do not
                    // make deserialization fail.
                    var jObject = JsonConvert.DeserializeObject<User>(json, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });
                    partyId = jObject.PartyId;
                }
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectUserService>(cex);
            }
            return partyId;
        }

        public static async Task<User> GetMyDetail()
        {
            try
            {
                using (var reqClient = ConstructHttpClient())
                {
                    var responseFromServer = await reqClient.GetAsync(_uri + "details").ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();

                    var json = await responseFromServer.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<User>(json, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    }); ;
                }
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectUserService>(cex);
            }
            // Reached only after HandleCommonCommsException handles a CommunicationException and
            // returns.
            return null;
        }

        /// <summary>
        /// The type parameter lets callers read the list into a User subtype that has extra fields.
        /// </summary>
        public static async Task<List<T>> GetAllSystemUsers<T>() where T : User
        {
            try
            {
                using (var reqClient = ConstructHttpClient())
                {
                    var responseFromServer = await reqClient.GetAsync(_uri).ConfigureAwait(false);
                    await responseFromServer.EnsureSuccessWithDetailAsync();

                    return JsonConvert.DeserializeObject<List<T>>(
                        await responseFromServer.Content.ReadAsStringAsync().ConfigureAwait(false),
                        new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore }
                    );
                }
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectUserService>(cex);
            }
            catch (Exception ex)
            {
                // The ?. skips logging when no logging service is resolved; the exception is
                // rethrown either way.
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error when getting GetAllSystemUsers");
                throw;
            }

            return null;
        }

        /// <summary>
        /// This method gets list of users in matching type
        /// </summary>
        /// <returns></returns>
        public static async Task<List<RecipientModel>> GetSystemUserList()
        {
            // Requests the base User type, so only User fields are available for the mapping
            // below.
            var result = await GetAllSystemUsers<User>();
            var recipients = new List<RecipientModel>();
            recipients.AddRange(result.Select(user => new RecipientModel()
            {
                PartyId = user.PartyId,
                Name = ((user.PreferredName ?? user.GivenName) + " " + user.Surname).Trim(),
                UserName = user.UserName,
                Email = user.Email,
                Phone = user.Phone
            }));
            return recipients;
        }

        public static async Task<string[]> GetCapabilitiesAsync()
        {
            try
            {
                using (var reqClient = ConstructHttpClient())
                {
                    var response = await reqClient.GetAsync(_uri + "capabilities").ConfigureAwait(false);
                    await response.EnsureSuccessWithDetailAsync();

                    var result = await response.Content.ReadAsStringAsync();
                    // The body must be a JSON object. Its "capabilities" property becomes a string
                    // array, and if that property is missing the result is null.
                    JObject array = JObject.Parse(result);
                    var resultArray = array["capabilities"];
                    return resultArray?.ToObject<string[]>();
                }
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectUserService>(cex);
            }

            // Returned only after a handled CommunicationException, so this empty array differs
            // from the null returned for a missing property.
            return Array.Empty<string>();
        }

        /// <summary>
        /// Change user password for a given user denoted by username.
        /// </summary>
        /// <param name="oldPassword">Old password</param>
        /// <param name="newPassword">New password</param>
        /// <returns></returns>
        public static async Task<string> ChangeUserPasswordAsync(string oldPassword, string newPassword)
        {
            try
            {
                using (var reqClient = ConstructHttpClient())
                {
                    // The JSON keys are the lower-case names oldpassword and newpassword.
                    var content = new StringContent(
                        JsonConvert.SerializeObject(new {oldpassword = oldPassword, newpassword = newPassword}),
                        Encoding.UTF8, "application/json");

                    var response = await reqClient.PostAsync(_uri + "password", content).ConfigureAwait(false);
                    await response.EnsureSuccessWithDetailAsync();
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectUserService>(cex);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error when changing user password");
                throw;
            }

            return null;
        }

        /// <summary>
        /// Create http client header. Use JWT token when it is valid.
        /// Otherwise, basic authentication.
        /// </summary>
        /// <returns></returns>
        private static HttpClient ConstructHttpClient()
        {
            var reqClient = new HttpClient();
            // Credentials are fixed when the client is built, so a change in token validity
            // affects only clients created later.
            reqClient.DefaultRequestHeaders.Authorization = IsValidToken()
                ? new AuthenticationHeaderValue("Bearer", TokenInfo.Token)
                : new AuthenticationHeaderValue(
                    "Basic",
                    Convert.ToBase64String(Encoding.Default.GetBytes(UserName + ":" + Password)));

            reqClient.DefaultRequestHeaders.Add("Accept", "application/json");
            // Computed once and cached in this class's own static _version, separate from the
            // other service classes.
            if (string.IsNullOrEmpty(_version))
            {
                _version = $"ECD {Assembly.GetEntryAssembly()?.GetName().Version}";
            }
            reqClient.DefaultRequestHeaders.Add("x-dalveno-app-id", _version);

            return reqClient;
        }
    }
}
