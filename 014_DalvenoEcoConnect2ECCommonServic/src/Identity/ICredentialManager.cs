/*
 * Defines the login contract: the server URIs and short name to connect to, the current user's
 * name, password, capabilities and token, and the authentication and error state. Authenticate
 * runs asynchronously and stores tokens and user details. Its result, success or not, is announced
 * by AuthenticationComplete and then read from IsAuthenticated, HasError and ErrorMessage. Logout
 * pairs with the UserLoggedOut event.
 */
using Dalveno.EcoConnect2.ECCommonServices.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalveno.EcoConnect2.ECCommonServices.Identity
{
    public interface ICredentialManager
    {
        /// <summary>
        /// URI to the web service 
        /// (should be valid for both the main EcoConnect web service API as well as the statistics service
        /// </summary>
        string MintakaServerUri { get; set; }

        /// <summary>
        /// The user name for an authenticated user (could be invalid if IsAuthenticated is not true)
        /// </summary>
        string Username { get; }

        /// <summary>
        /// The password for the authenticated user (could be invalid if IsAuthenticated is not true)
        /// </summary>
        string Password { get; }

        /// <summary>
        /// True indicates the client is fully authenticated to the server
        /// False if IsAnonymous is not true, then the authentication was invalid.
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// When testing against localhost, setting this to true will use the server for various bootstrap services, such as license lookups.
        /// </summary>
        bool RunFromServer { get; set; }

        bool HasError { get; }

        string ErrorMessage { get; }

        /// <summary>
        /// Retruns a list of user-based capability strings assigned to the user.
        /// </summary>
        List<string> Capabilities { get; }

        string ServerShortName { get; set; }

        string RestfulBaseUri { get; set; }

        /// <summary>
        /// Answers for a single capability string; Capabilities exposes the whole list for callers
        /// that need all of them.
        /// </summary>
        bool HasCapability(string testCapability);

        /// <summary>
        /// Authenticate with the server
        /// AuthenticationComplete is raised on completion (could be successful or otherwise)
        /// Stores the authentication tokens and user information into cached credentials
        /// @throws if null arguments
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        Task Authenticate(string username, string password);

        /// <summary>
        /// Both events are plain EventHandler, so listeners get no result in the arguments and must
        /// read the manager's properties.
        /// </summary>
        event System.EventHandler AuthenticationComplete;

        event System.EventHandler UserLoggedOut;

        void ChangeUserPassword();

        void Logout();

        /// <summary>
        /// Holds the token with its ExpiredOn time and account name. The public setter lets code
        /// outside the manager assign it.
        /// </summary>
        TokenInfo TokenInfo { get; set; }
    }
}
