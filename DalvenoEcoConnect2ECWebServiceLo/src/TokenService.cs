/*
 * Holds the access token of the signed-in account for the REST clients; signing out drops it, so
 * the clients fall back to the user's name and password.
 */
using System.Threading.Tasks;

namespace Dalveno.EcoConnect2.ECWebServiceLocator
{
    public class TokenService
    {
        public Task SignOut()
        {
            MintakaServerClient.SetToken(null);
            return Task.CompletedTask;
        }
    }
}
