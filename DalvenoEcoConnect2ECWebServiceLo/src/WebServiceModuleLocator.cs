/*
 * Holds one instance of each REST service module and, when asked, points it at the server and
 * REST base path the credential manager holds.
 */
using System;
using System.Collections.Generic;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect2.ECWebServiceLocator
{
    public class WebServiceModuleLocator
    {
        private readonly Dictionary<Type, IMintakaServerClient> _modules = new Dictionary<Type, IMintakaServerClient>();

        public T FindModule<T>() where T : class, IMintakaServerClient
        {
            lock (_modules)
            {
                return _modules.TryGetValue(typeof(T), out var module) ? module as T : null;
            }
        }

        public void RegisterModule(Type type, IMintakaServerClient module, bool initialise)
        {
            lock (_modules)
            {
                _modules[type] = module;
            }
            if (initialise)
            {
                var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
                module.SetServerUri(credentialManager.MintakaServerUri, credentialManager.RestfulBaseUri);
            }
        }
    }
}
