/*
 * A REST service module that the WebServiceModuleLocator holds and points at the server.
 */
namespace Dalveno.EcoConnect2.ECWebServiceLocator
{
    public interface IMintakaServerClient
    {
        void SetServerUri(string uri, string restfulBaseUrl);
    }
}
