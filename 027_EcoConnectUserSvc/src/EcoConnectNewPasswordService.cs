/*
 * Calls the password-reset endpoints. RequestNewPassword asks the server to start a reset for a
 * username, and ResetPassword sends the reset code together with the new password. Both post JSON
 * to paths under the static _uri, so SetServerUri must run first. Both use a client that sends no
 * credentials.
 */
using System;
using System.Net.Http;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;

namespace EcoConnectUserSvc
{
    public class EcoConnectNewPasswordService : MintakaServerClient
    {
        private static string _uri;

        public override void SetServerUri(string uri,string restfulBaseUrl)
        {
            base.SetServerUri( uri, restfulBaseUrl);
            _uri= uri+"/"+restfulBaseUrl+"/users/password";
        }

        public static async Task RequestNewPassword(string userNameRequest)
        {
            try
            {
                // The username is sent together with sourceApplication fixed to "ECD";
                // StringContent sets the UTF-8 JSON content type.
                var content = new StringContent(JsonConvert.SerializeObject(new { username = userNameRequest, sourceApplication = "ECD" }), Encoding.UTF8, "application/json");

                // Declared outside the using block, so the status check below runs after the
                // client has been disposed.
                HttpResponseMessage response;
                using (var reqClient = ConstructHttpClient())
                {
                     response = await reqClient.PostAsync(_uri + "/requestreset", content).ConfigureAwait(false);
                }

               await response.EnsureSuccessWithDetailAsync();
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectNewPasswordService>(cex);
            }
        }
        public static async Task ResetPassword(string resetCode, string userName, string newPassword)
        {
            try
            {
                string content = JsonConvert.SerializeObject(new { resetCode = resetCode, username = userName, newpassword = newPassword });

                HttpResponseMessage response;
                using (var reqClient = ConstructHttpClient())
                {
                     response = await reqClient.PostAsync(_uri + "/reset", new StringContent(content, Encoding.UTF8, "application/json"));
                }
                // A failed status throws a plain Exception that carries the status and the
                // response body. It is not a CommunicationException, so the catch below skips it
                // and it reaches the caller.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception($"Error to reset the password for {userName}: {response.StatusCode}, {await response.Content.ReadAsStringAsync()}");
                }
            }
            catch (CommunicationException cex)
            {
                HandleCommonCommsException<EcoConnectNewPasswordService>(cex);
            }
        }

        /// <summary>
        /// Create http client accepting json responses.
        /// </summary>
        /// <returns></returns>
        private static HttpClient ConstructHttpClient()
        {
            // Sets only an Accept header, with no Authorization or app-id header, unlike the news
            // and user clients.
            var reqClient = new HttpClient
            {
                DefaultRequestHeaders =
                {
                    {
                        "Accept", "application/json"
                    }
                }
            };

            return reqClient;
        }

    }
}
