/*
 * Drives the welcome screen: it fills one observable news feed with news items followed by alert
 * items, plus two workspace lists, from services it resolves through the service locator.
 * Initialise must run first; it shows loading placeholders, then either loads each source right
 * away or, for news, workspaces and the catalogue, subscribes to the service's update event until
 * that service reports it is initialised. Alerts are always subscribed, so every alert change
 * rebuilds the feed. Cleanup unsubscribes the news, alert, workspace and catalogue handlers and the
 * view model's own property listener.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect3.EcoConnectAlertSvc.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECAlertManager.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Model.Layouts;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.Model.News;
using Dalveno.EcoConnectDesktop.Model.Workspace;
using Dalveno.EcoConnectDesktop.Services.News;

namespace Dalveno.EcoConnectDesktop.ViewModel {

  public class WelcomeScreenViewModel : NotifyPropertyChanged
  {
    /// <summary>
    /// Starts true, and nothing in this class changes it apart from the public setter.
    /// </summary>
    private bool _isWorkspaceActive = true;
    /// <summary>
    /// Starts false; Initialise sets it from the catalogue service's state.
    /// </summary>
    private bool _enableSavedWorkspace = false;

    /// <summary>
    /// Kept after Initialise so that OnCatagueUpdated can read IsInitialised again when the
    /// catalogue reports an update.
    /// </summary>
    private IProductCatalogueService _productService;

    #region Dependency Properties

    public bool IsWorkspaceActive
    {
      get => _isWorkspaceActive;
      set {
        _isWorkspaceActive = value;
        OnPropertyChanged("IsWorkspaceActive");
      }
    }

    /// <summary>
    /// Reads the version of the executing assembly at each get and formats it as "v " followed by
    /// its four-part version string.
    /// </summary>
    public string AppVersion => $"v {Assembly.GetExecutingAssembly().GetName().Version.ToString()}";

    /// <summary>
    /// Replaced with a new collection on every rebuild rather than edited in place, so bindings
    /// pick up the change through the DisplayNewsItems property notification.
    /// </summary>
    public ObservableCollection<BaseNewsItem> DisplayNewsItems { get; set; }

    public ObservableCollection<WorkspaceListItem> LatestWorkspaces { get; set; } =
      new ObservableCollection<WorkspaceListItem>();

    /// <summary>
    /// Holds every workspace, while LatestWorkspaces holds only the leading entries; both receive
    /// the same WorkspaceListItem instances.
    /// </summary>
    public ObservableCollection<WorkspaceListItem> AllWorkspaces { get; set; } =
      new ObservableCollection<WorkspaceListItem>();

    /// <summary>
    /// Setting this raises PropertyChanged, which the class's own listener turns into a rebuild of
    /// DisplayNewsItems.
    /// </summary>
    public bool ShowNews
    {
      get => _showNews;
      set
      {
        _showNews = value;
        OnPropertyChanged("ShowNews");
      }
    }

    public bool ShowAlerts
    {
      get => _showAlerts;
      set
      {
        _showAlerts = value;
        OnPropertyChanged("ShowAlerts");
      }
    }

    /// <summary>
    /// Also sets ShowWaitingSign to the opposite value and raises notifications for both, so the
    /// waiting sign shows exactly while saved workspaces are disabled.
    /// </summary>
    public bool EnableSavedWorkspace
    {
      get => _enableSavedWorkspace;
      set
      {
        _enableSavedWorkspace = value;
        ShowWaitingSign = !value;
        OnPropertyChanged("EnableSavedWorkspace");
        OnPropertyChanged("ShowWaitingSign");
      }
    }

    /// <summary>
    /// Has no notification of its own; bindings refresh it only through the EnableSavedWorkspace
    /// setter.
    /// </summary>
    public bool ShowWaitingSign { get; set; } = false;

    public bool ActionsEnabled
    {
      get => _actionsEnabled;
      set
      {
        _actionsEnabled = value;
        OnPropertyChanged("ActionsEnabled");
      }
    }

    #endregion

    public void Initialise()
    {
      // Subscribed before anything else so that later changes to ShowNews or ShowAlerts rebuild
      // the display list.
      PropertyChanged += OnPropertyChanged;
      PreloadNewsList();
      InitialiseNewsDataConnection();
      InitialiseWorkspaceConnection();

      // Add listenerrs for data catalogue
      _productService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
      // With no catalogue service, saved workspaces stay disabled and the waiting sign stays on.
      EnableSavedWorkspace = _productService?.IsInitialised ?? false;

      // The update handler is needed only while the catalogue is still loading; an initialised
      // catalogue already enabled saved workspaces on the line above.
      if (_productService != null && !_productService.IsInitialised)
      {
        _productService.CatalogueUpdated += OnCatagueUpdated;
        EnableSavedWorkspace = _productService.IsInitialised;
      }

    }

    private void OnCatagueUpdated(object sender, EventArgs e)
    {
      EnableSavedWorkspace = _productService.IsInitialised;
    }

    public async void Refresh()
    {
      // Returns without doing anything when no alert service is registered; otherwise it waits for
      // the service refresh and then rebuilds the alert items.
      if (!SimpleIoc.Default.IsRegistered<IAlertNotificationService>()) return;

      try
      {
        await ServiceLocator.Current.GetInstance<IAlertNotificationService>().Refresh();
        LoadAlerts();
      }
      catch (Exception ex)
      {
        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error refreshing alerts in welcome screen.");
      }
    }

    public void Cleanup()
    {
      // Cleanup undoes the subscriptions made by Initialise and RefreshWorkspaces, so it should
      // run once the screen is no longer used.
      PropertyChanged -= OnPropertyChanged;

      INewsService newsService = ServiceLocator.Current.GetInstance<INewsService>();

      if (newsService != null)
      {
        newsService.NewsUpdated -= OnNewsServiceUpdated;
      }

      IAlertNotificationService alertAlertNotificationService =
        ServiceLocator.Current.GetInstance<IAlertNotificationService>();
      if (alertAlertNotificationService != null)
      {
        alertAlertNotificationService.AlertsChanged -= OnAlertsChanged;
      }

      IWorkspaceManager workspaceManager = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
      if (workspaceManager != null) workspaceManager.LayoutsListUpdated -= OnLayoutsUpdated;
      if (_productService != null) _productService.CatalogueUpdated -= OnCatagueUpdated;
    }

    #region News Items

    /// <summary>
    /// News and alerts are kept apart so either group can be replaced on its own and then merged in
    /// a fixed order: news first, then alerts.
    /// </summary>
    private readonly List<BaseNewsItem> _newsItems = new List<BaseNewsItem>();
    private readonly List<BaseNewsItem> _alertItems = new List<BaseNewsItem>();
    private bool _actionsEnabled = true;
    private bool _showNews = true;
    private bool _showAlerts = true;

    /// <summary>
    /// Replaces both groups with loading placeholders, each only when its group is visible, so the
    /// feed shows progress until the real data arrives.
    /// </summary>
    private void PreloadNewsList()
    {
      _newsItems.Clear();
      _alertItems.Clear();

      if (ShowNews)
      {
        NewsLoadingPlaceholder loadingMsg = new NewsLoadingPlaceholder();
        _newsItems.Add(loadingMsg);
      }

      if (ShowAlerts)
      {
        AlertsLoadingPlaceholder alertsLoading = new AlertsLoadingPlaceholder();
        _alertItems.Add(alertsLoading);
      }

      UpdateObservedNewsList();
    }

    /// <summary>
    /// A hidden group is left out of the merge but kept in its list, so showing it again restores
    /// its items without reloading them.
    /// </summary>
    private void UpdateObservedNewsList()
    {
      List<BaseNewsItem> updateList = new List<BaseNewsItem>();
      if (ShowNews)
      {
        updateList.AddRange(_newsItems);
      }

      if (ShowAlerts)
      {
        updateList.AddRange(_alertItems);
      }

      DisplayNewsItems = new ObservableCollection<BaseNewsItem>(updateList);
      OnPropertyChanged("DisplayNewsItems");
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only the two visibility flags cause a rebuild; other property changes raised by this class
      // are ignored here.
      if (e.PropertyName.Equals("ShowNews") || e.PropertyName.Equals("ShowAlerts"))
      {
        UpdateObservedNewsList();
      }
    }

    private void InitialiseNewsDataConnection()
    {
      INewsService newsService = ServiceLocator.Current.GetInstance<INewsService>();
      // An initialised news service is read right away; otherwise LoadNews waits for the
      // NewsUpdated event.
      if (newsService.IsInitialised)
      {
        LoadNews();
      }
      else
      {
        newsService.NewsUpdated += OnNewsServiceUpdated;
      }

      IAlertNotificationService alertAlertNotificationService =
        ServiceLocator.Current.GetInstance<IAlertNotificationService>();

      if (alertAlertNotificationService.IsInitialised)
      {
        LoadAlerts();
      }

      // Removing the handler before adding it keeps a single subscription if this runs more than
      // once.
      alertAlertNotificationService.AlertsChanged -= OnAlertsChanged;
      alertAlertNotificationService.AlertsChanged += OnAlertsChanged;
    }

    private void OnNewsServiceUpdated(object sender, EventArgs e)
    {
      LoadNews();
    }

    private void OnAlertsChanged(object sender, EventArgs e)
    {
      LoadAlerts();
    }

    private void LoadNews()
    {
      try
      {
        INewsService newsService = ServiceLocator.Current.GetInstance<INewsService>();
        if (!newsService.IsInitialised)
        {
          // The throw is caught below, so a read from a service that is not ready is only logged
          // and the current items stay on screen.
          throw new Exception("Attempt to retrieve from un-initialised news service.");
        }

        _newsItems.Clear();
        // Each entry is read as EcoConnectNewsItem, so any other item type in NewsItems throws and
        // ends in the logging catch.
        foreach (EcoConnectNewsItem newsItem in newsService.NewsItems)
        {
          _newsItems.Add(newsItem);
        }

        UpdateObservedNewsList();
      }
      catch (Exception e)
      {
        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error loading news in welcome screen.");
      }
    }

    private void LoadAlerts()
    {
      try
      {
        if (!SimpleIoc.Default.IsRegistered<IAlertNotificationService>()) return;
        IAlertNotificationService alertService = ServiceLocator.Current.GetInstance<IAlertNotificationService>();
        if (!alertService.IsInitialised)
        {
          throw new Exception("Attempt to retrieve from un-initialised alert notification service.");
        }

        _alertItems.Clear();
        // An empty event list still gives one NoAlertsPlaceholder, so the alerts group is never
        // blank once alerts have loaded.
        if (alertService.CurrentEvents.Count == 0)
        {
          NoAlertsPlaceholder placeholder = new NoAlertsPlaceholder();
          _alertItems.Add(placeholder);
        }

        foreach (AlertEvent alertEvent in alertService.CurrentEvents)
        {
          // The AlertEvent itself is kept on the item, along with its id and ownership flag.
          AlertNewsItem alertNews = new AlertNewsItem()
          {
            Headline = alertEvent.LongMessageHeader,
            ItemId = alertEvent.EventId,
            Detail = alertEvent.LongMessage,
            IsOwner = alertEvent.IsOwner,
            Alert = alertEvent
          };
          _alertItems.Add(alertNews);
        }

        UpdateObservedNewsList();
      }
      catch (Exception e)
      {
        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error loading alerts in welcome screen.");
      }
    }

    #endregion News Items

    #region Workspace Items

    public void RefreshWorkspaces()
    {
      IWorkspaceManager manager = ServiceLocator.Current.GetInstance<IWorkspaceManager>();

      // Asks the manager to reload its list, then either reads it at once or waits for
      // LayoutsListUpdated if the list is not ready yet.
      manager.UpdateLayoutsList();

      if (!manager.IsLayoutsListInitialised)
      {
        manager.LayoutsListUpdated -= OnLayoutsUpdated;
        manager.LayoutsListUpdated += OnLayoutsUpdated;
      }
      else
      {
        LoadLayouts();
      }
    }

    private void InitialiseWorkspaceConnection()
    {
      try
      {
        // The placeholder goes in before the manager is asked, so the list shows loading even when
        // the load later fails.
        PreloadLayoutsList();

        IWorkspaceManager manager = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
        if (manager.IsLayoutsListInitialised)
        {
          LoadLayouts();
        }
        else
        {
          manager.LayoutsListUpdated -= OnLayoutsUpdated;
          manager.LayoutsListUpdated += OnLayoutsUpdated;
        }
      }
      catch (Exception ex)
      {
        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error loading workspaces list in welcome screen.");
      }
    }

    private void PreloadLayoutsList()
    {
      LatestWorkspaces.Clear();
      LatestWorkspaces.Add(new WorkspaceListLoadingPlaceholder());
    }

    private void OnLayoutsUpdated(object sender, EventArgs e)
    {
      LoadLayouts();
    }

    private void LoadLayouts()
    {
      try
      {
        IWorkspaceManager manager = ServiceLocator.Current.GetInstance<IWorkspaceManager>();
        if (!manager.IsLayoutsListInitialised)
        {
          throw new Exception("Attempt to retrieve from un-initialised alert notification service.");
        }

        int i = 0;
        // Both lists are cleared first, which also removes the loading placeholder.
        AllWorkspaces.Clear();
        LatestWorkspaces.Clear();
        foreach (WorkspaceSummary workspace in manager.GetAvailableWorkspaces())
        {
          WorkspaceListItem item = new WorkspaceListItem()
          {
            Header = workspace.Name,
            Id = workspace.LayoutId,
            LastUpdate = workspace.LastUpdateUtc.ToLocalTime(),
            CreatedByUser = workspace.CreatedByUser
          };

          AllWorkspaces.Add(item);
          // Indices 0 to 10 pass, so LatestWorkspaces takes the first 11 entries in the manager's
          // order; with 15 workspaces, AllWorkspaces holds 15 and LatestWorkspaces holds 11.
          if (i <= 10) LatestWorkspaces.Add(item);
          i++;
        }
      }
      catch (Exception e)
      {
        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(e, "Error loading workspaces list in welcome screen.");
      }
    }

    #endregion Workspace Items

    /// <summary>
    /// Returns true when the service call finishes without throwing, and false after logging any
    /// exception, so callers can react to a failed acknowledgement.
    /// </summary>
    public bool AcknowledgeAlert(long eventId)
    {
      try
      {
        IAlertNotificationService service = ServiceLocator.Current.GetInstance<IAlertNotificationService>();
        service.AcknowledgeAlert(eventId);
        return true;
      }
      catch (Exception ex)
      {
        ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error acknowledging alert.");
        return false;
      }
    }
  }
}
