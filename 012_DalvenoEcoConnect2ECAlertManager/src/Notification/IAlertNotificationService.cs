using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;

#nullable enable
namespace Dalveno.EcoConnect2.ECAlertManager.Notification;

public interface IAlertNotificationService
{
    /// <summary>
    /// frequency(in seconds) for checking new alert-event.
    /// </summary>
    long CheckIntervalSeconds { get; set; }

    bool IsInitialised { get; }
    string ErrorValue { get; }
    bool HasError { get; }

    /// <summary>
    /// alerts changed event.
    /// </summary>
    event EventHandler? AlertsChanged;

    /// <summary>
    /// alert events data.
    /// </summary>
    ObservableCollection<AlertEvent> CurrentEvents { get; }

    int AcknowledgedOrExpiredCount { get; }
    int NewEventCount { get; }

    /// <summary>
    /// acknowledge an alert and remove it from the notify data
    /// </summary>
    /// <param name="eventId"></param>
    void AcknowledgeAlert(long eventId);

    /// <summary>
    /// task of refreshing the notify data on gui
    /// </summary>
    /// <returns></returns>
    Task Refresh();
}
