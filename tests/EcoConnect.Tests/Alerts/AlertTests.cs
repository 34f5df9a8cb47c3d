/*
 * Exercises the alert service adapter and the alert notification service against the shared test
 * server fixture. The constructor registers the fixture's alert user service client with the
 * module locator and connects the user service, so alert calls made by the code under test reach
 * the fixture. ForeignAlert writes a definition owned by another party, plus an active event for
 * it, straight into the server's store. It returns a disposable that removes both, so the
 * ownership tests can compare the user's own event with a foreign one and still leave the store as
 * they found it.
 */
using System.Text.Json.Nodes;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECAlertManager.Notification;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.ECModAlertMgr.Models;
using Dalveno.EcoConnect3.ECModAlertMgr.Service;
using Dalveno.EcoConnect3.EcoConnectAlertSvc;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;
using EcoConnect.Tests.Support;
using EcoConnectUserSvc;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace EcoConnect.Tests.Alerts;

[Collection(MintakaServerCollection.Name)]
public class AlertTests
{
    private readonly MintakaServerFixture _fixture;

    public AlertTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        // Registers the connected client under EcoConnectAlertUserService, so code that resolves
        // that type through the locator talks to the fixture.
        ServiceLocator.Current.GetInstance<WebServiceModuleLocator>()
            .RegisterModule(typeof(EcoConnectAlertUserService), fixture.Connect<EcoConnectAlertUserService>(), false);
        // Only the connection is needed here; the returned client is discarded.
        fixture.Connect<EcoConnectUserService>();
    }

    [Fact]
    public async Task Adapter_SavesLoadsAndDeletesADefinitionWithItsRecipients()
    {
        var adapter = AlertServiceAdapter.GetInstance();
        var alert = new Alert();
        alert.Definition.Name = "Frost";
        alert.Definition.Conditions.Add(new AlertCondition { Name = "Below zero", ProductId = 1, Discriminator = "THRESHOLD", Threshold = 0 });
        alert.Recipients.Add(new RecipientModel { PartyId = 43, UserName = "viewer", Name = "Vic Viewer", EmailEnabled = true });

        // The save returns the new definition's id. The try/finally deletes the definition even
        // when an assertion fails, so later tests never see it.
        var id = (await adapter.SaveDefinition(alert)).Value;
        try
        {
            // The predicate picks out this test's definition among whatever else the server holds,
            // and Single requires exactly one match.
            var loaded = Assert.Single(await adapter.LoadAlerts(), a => a.Definition.AlertDefinitionId == id);
            // The owner is not set on the alert before saving, so party 42 is filled in by the
            // save; it is not the recipient's party 43.
            Assert.Equal(("Frost", 42L), (loaded.Definition.Name, loaded.Definition.OwnerPartyId));
            // A saved condition comes back with a positive id, which shows that the server stored
            // it.
            Assert.True(Assert.Single(loaded.Definition.Conditions).ConditionId > 0);
            var recipient = Assert.Single(loaded.Recipients);
            Assert.Equal(("Vic Viewer", true), (recipient.Name, recipient.EmailEnabled));
        }
        finally
        {
            await adapter.DeleteDefinitionById(id);
        }
        // Checked after the finally block, so it covers the delete itself.
        Assert.DoesNotContain(await adapter.LoadAlerts(), a => a.Definition.AlertDefinitionId == id);
    }

    [Fact]
    public async Task Adapter_CurrentEvents_OwnerOnlyForOwnDefinitions()
    {
        using (ForeignAlert())
        {
            var events = await AlertServiceAdapter.GetInstance().GetCurrentAlertEvents();

            // Event 1 comes from the server's own data and is owned by the user. Event 90 is the
            // injected event, whose definition belongs to party 43.
            Assert.True(Assert.Single(events, e => e.EventId == 1).IsOwner);
            Assert.False(Assert.Single(events, e => e.EventId == 90).IsOwner);
        }
    }

    [Fact]
    public async Task NotificationService_MarksTheEventsTheUserOwns()
    {
        using (ForeignAlert())
        {
            var service = new AlertNotificationServiceImpl();
            await service.Refresh();

            Assert.True(service.IsInitialised);
            // The expected order puts the injected event first. The next assertion pairs each
            // position with its ownership flag.
            Assert.Equal(new[] { 90L, 1L }, service.CurrentEvents.Select(e => e.EventId));
            Assert.Equal(new[] { false, true }, service.CurrentEvents.Select(e => e.IsOwner));
        }
    }

    [Fact]
    public void NotificationService_AcknowledgeBeforeTheEventsHaveLoaded_DoesNotThrow()
    {
        // The events are still loading; xunit fails the test on an exception escaping an async void method.
        new AlertNotificationServiceImpl().AcknowledgeAlert(1);
    }

    /// <summary>An active event of a definition that the viewer owns and the tester receives.</summary>
    private IDisposable ForeignAlert()
    {
        var store = _fixture.Server.Store;
        // Definition 90 is owned by party 43 and lists party 42 as a recipient, so the user
        // receives its events without owning them.
        var definition = JsonNode.Parse("""
            {"definition": {"alertDefinitionId": 90, "name": "Vic's", "ownerPartyId": 43, "conditions": []},
             "recipients": [{"partyId": 42, "userName": "tester"}]}
            """);
        // The event points at definition 90 through alertDefinitionId and is not yet acknowledged,
        // so it counts as current.
        var alertEvent = JsonNode.Parse("""{"eventId": 90, "alertDefinitionId": 90, "eventTime": "2024-01-01T00:00:00Z", "hasAcknowledged": false}""");
        // The writes here and the removals in Cleanup both hold store.Sync, so neither interleaves
        // with other code that takes the same lock.
        lock (store.Sync)
        {
            store.Collection("alertdefinitions").Add(definition);
            store.Collection("alertevents").Add(alertEvent);
        }
        // Removes the very node objects that were added, leaving the rest of both collections
        // untouched.
        return new Cleanup(() =>
        {
            lock (store.Sync)
            {
                store.Collection("alertdefinitions").Remove(definition);
                store.Collection("alertevents").Remove(alertEvent);
            }
        });
    }

    /// <summary>
    /// Runs the given action on every Dispose call, so a second Dispose would remove the nodes
    /// again.
    /// </summary>
    private sealed class Cleanup(Action action) : IDisposable
    {
        public void Dispose() => action();
    }
}
