/*
 * Wraps the alert service calls the alert manager makes behind one lazily created instance, whose
 * private constructor makes sure the alert service module is registered with the web service module
 * locator. Current events come back with IsOwner set when the event's definition belongs to the
 * signed-in party. Definitions are loaded and saved together with the recipients of their
 * distribution list. Dispose drops the instance, so the next GetInstance builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.ECModAlertMgr.Models;
using Dalveno.EcoConnect3.EcoConnectAlertSvc;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;
using EcoConnectUserSvc;
using Microsoft.Practices.ServiceLocation;

namespace Dalveno.EcoConnect3.ECModAlertMgr.Service
{
    public class AlertServiceAdapter : IDisposable
    {
        private static AlertServiceAdapter _instance;

        public static AlertServiceAdapter GetInstance()
        {
            return _instance ?? (_instance = new AlertServiceAdapter());
        }

        private AlertServiceAdapter()
        {
            var locator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
            if (locator == null)
            {
                throw new Exception("No web service module locator found");
            }
            if (locator.FindModule<EcoConnectAlertUserService>() == null)
            {
                var module = new EcoConnectAlertUserService();
                locator.RegisterModule(module.GetType(), module, true);
            }
        }

        public async Task<IEnumerable<AlertEvent>> GetCurrentAlertEvents()
        {
            var alertEvents = await EcoConnectAlertUserService.GetActiveAlertEvents();
            var myPartyId = await EcoConnectUserService.GetMyPartyId();
            foreach (var alertEvent in alertEvents)
            {
                var definition = await EcoConnectAlertUserService.GetAlertDefinition(alertEvent.AlertDefinitionId);
                alertEvent.IsOwner = definition != null && definition.OwnerPartyId == myPartyId;
            }
            return alertEvents;
        }

        public Task SaveEvent(AlertEvent alertEvent)
        {
            return EcoConnectAlertUserService.SaveAlertEvent(alertEvent);
        }

        public async Task<IEnumerable<Alert>> LoadAlerts()
        {
            return await EcoConnectAlertUserService.GetAlertDefinitions<Alert>();
        }

        public Task<long?> SaveDefinition(Alert alert)
        {
            return EcoConnectAlertUserService.SaveAlertDefinition(alert.Definition, alert.Recipients);
        }

        public Task DeleteDefinitionById(long alertDefinitionId)
        {
            return EcoConnectAlertUserService.DeleteAlertDefinition(alertDefinitionId);
        }

        public void Dispose()
        {
            _instance = null;
        }
    }
}
