/*
 * Keeps a list of active alert events current for the UI and marks the ones whose alert definition
 * belongs to the current party. Construction starts an immediate check. When that check completes,
 * a repeating System.Timers.Timer runs the same check every CheckIntervalSeconds, and Refresh runs
 * it on demand. Each check fetches the active events, looks up the party id once and caches it,
 * sets IsOwner on each event, and replaces CurrentEvents with a newest-first collection.
 * AlertsChanged is raised after a successful check and after an acknowledgement, on the creator's
 * synchronization context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect3.EcoConnectAlertSvc;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;
using Microsoft.Practices.ServiceLocation;
using EcoConnectUserSvc;
using System.Timers;
using System.Windows.Threading;

#nullable enable
namespace Dalveno.EcoConnect2.ECAlertManager.Notification;

    /// <summary>
    /// checks the active alert events periodically and marks the ones owned by my party.
    /// </summary>
    public class AlertNotificationServiceImpl : IAlertNotificationService
    {
        /// <summary>
        /// Zero means not yet known. The first check fetches the id and later checks reuse it. If
        /// the lookup yields null it stays 0 and is fetched again on the next check.
        /// </summary>
        private long _myPartyId = 0;
        /// <summary>
        /// Assigned only in StartListener, after the first check has completed, so it is null until
        /// then.
        /// </summary>
        private Timer _timer;
        // The creator's (UI) context: AlertsChanged is raised there, also after a timer check.
        private readonly System.Threading.SynchronizationContext? _context = System.Threading.SynchronizationContext.Current;

        public string ErrorValue { get; }
        public bool HasError { get; }

        /// <summary>
        /// frequent(in seconds) for checking new alert-event.
        /// </summary>
        public long CheckIntervalSeconds { get; set; } = 600;

        public AlertNotificationServiceImpl()
        {
            this.HasError = false;
            this.ErrorValue = "";
            this.IsInitialised = false;
            // The constructor returns at the first await inside the check, so the first result and
            // the timer setup complete later.
            this.Initialise();
        }

        private void Initialise()
        {
            this.StartListener();
        }

        /// <summary>
        /// An exception from the first check is logged, and the timer is started regardless.
        /// </summary>
        private async void StartListener()
        {
            try
            {
                await this.CheckForAlertEventsAsync();
            }
            catch (Exception ex)
            {
                ILoggingService logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error occurs starting listener()");
            }

            // The interval is in milliseconds and is read once here: the default of 600 seconds
            // gives 1000 * 600 = 600000 ms. A later change to CheckIntervalSeconds does not alter
            // the running timer.
            _timer = new Timer(1000 * this.CheckIntervalSeconds);
            _timer.Elapsed += TimerElapsed;
            _timer.Start();
        }

        private void StopListener()
        {
            _timer.Stop();
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so DoInvokeAlertsChanged posts the resulting
        /// AlertsChanged back to the captured context.
        /// </summary>
        private async void TimerElapsed(object? sender, ElapsedEventArgs e)
        {
            await this.CheckForAlertEventsAsync();
        }

        public bool IsInitialised { get; private set; }

        #region new events

        public event EventHandler? AlertsChanged;

        public void InvokeAlertsChanged()
        {
            this.DoInvokeAlertsChanged();
        }

        private void DoInvokeAlertsChanged()
        {
            // Invokes directly when no context was captured or when already on it. Otherwise Post
            // queues the call, so handlers run after this method returns.
            if (_context == null || _context == System.Threading.SynchronizationContext.Current)
                AlertsChanged?.Invoke(this, new EventArgs());
            else
                _context.Post(_ => AlertsChanged?.Invoke(this, new EventArgs()), null);
        }

        #endregion

        #region GUI data for gui consumption

        public ObservableCollection<AlertEvent>? CurrentEvents { get; private set; }
        public int AcknowledgedOrExpiredCount { get; private set; }
        public int NewEventCount { get; private set; }

        #endregion

        public async void AcknowledgeAlert(long eventId)
        {
            try
            {
                // An unknown id saves nothing, but AlertsChanged is still raised.
                var alertEvent = CurrentEvents?.FirstOrDefault(c => c.EventId == eventId);
                if (alertEvent is not null)
                {
                    alertEvent.HasAcknowledged = true;
                    // Saving before removing means a failed save jumps to the catch and leaves the
                    // event in CurrentEvents.
                    await EcoConnectAlertUserService.SaveAlertEvent(alertEvent);
                    CurrentEvents?.Remove(alertEvent);
                }

                this.InvokeAlertsChanged();
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(e, "Error acknowledging alert in AlertNotifyService.");
            }
        }

        /// <summary>
        /// task of refreshing the notify data on gui
        /// </summary>
        /// <returns></returns>
        public async Task Refresh()
        {
            await this.CheckForAlertEventsAsync();
        }

        /// <summary>
        /// Check the new or active alert event, put the result into CurrentEvents property.
        /// </summary>
        private async Task CheckForAlertEventsAsync()
        {
            try
            {
                // Stays false if the check fails, because the assignment to true is then skipped.
                this.IsInitialised = false;
                var alertEvents = await EcoConnectAlertUserService.GetActiveAlertEvents();

                if (_myPartyId == 0)
                {
                    _myPartyId = Task.Run(EcoConnectUserService.GetMyPartyId).Result ?? 0;
                }
                
                foreach (var alertEvent in alertEvents)
                {
                    AlertDefinition? alertDefinition = null;
                    // A failed definition lookup only affects this event: it counts as not owned
                    // and the loop continues.
                    try
                    {
                        alertDefinition =
                            await EcoConnectAlertUserService.GetAlertDefinition(alertEvent.AlertDefinitionId);
                    }
                    catch
                    {
                        alertDefinition = null;
                    }

                    // With a cached party id of 42, a definition whose OwnerPartyId is 42 gives
                    // true. A missing definition gives false.
                    alertEvent.IsOwner = alertDefinition is not null && alertDefinition.OwnerPartyId == _myPartyId;
                }

                // Replaced rather than updated in place; event ids 3, 9, 5 come out as 9, 5, 3.
                this.CurrentEvents = new ObservableCollection<AlertEvent>(alertEvents.OrderByDescending(a => a.EventId));

                this.IsInitialised = true;

                this.InvokeAlertsChanged();
            }
            catch (Exception e)
            {
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(e, "Error getting alert events list in AlertNotifyService.");
            }
        }
    }
