/*
 * Shows hourly history tables in TheContentPanel below a blue bar whose "Back to region" link asks
 * WaitLoader to reload data for the current Model.ValidityTime. A date picked in an hour-level
 * dialog goes to WaitLoader.BeginLoadHistory. A refresh, either from the tool button or from a
 * 20-minute one-shot timer, uses RefreshLink once and then clears it. Export passes the whole
 * Model to the export options dialog. Model and WaitLoader must be set before the back link or the
 * date dialog is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using CommonElements;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer;

public partial class GroupedHourlyHistoryListViewer
{
    private bool _isAutoRefresh;
    private DispatcherTimer _timer;

    public GroupedHourlyHistoryListViewer()
    {
        InitializeComponent();
    }

    public GroupedTableHourlyHistoryModel Model { get; set; }

    public GroupedHourlySummaryTableLoader WaitLoader { get; set; }

    /// <summary>
    /// Only children that are GroupedTableViewer have their Model detached; all children are then
    /// removed.
    /// </summary>
    public void ClearViewerItems()
    {
        foreach (var child in TheContentPanel.Children)
        {
            if (child is GroupedTableViewer)
            {
                (child as GroupedTableViewer).Model = null;
            }
        }

        TheContentPanel.Children.Clear();
    }

    public void AddTableItem(HourlyHistoryViewer tableItem)
    {
        TheContentPanel.Children.Add(tableItem);
    }

    /// <summary>
    /// The bar holds only the back link and has a fixed size of 680 by 22; each call adds a new bar
    /// with its own click handler.
    /// </summary>
    public void AddDivider(string caption)
    {
        var grid = new Grid
        {
            Background = Brushes.MidnightBlue,
            HorizontalAlignment = HorizontalAlignment.Left,
            Width = 680,
            Height = 22
        };

        var lblBackBtn = new LinkTextButton
        {
            NormalColor = Colors.White,
            HighlightColor = Colors.WhiteSmoke,
            LabelText = "Back to region",
            HorizontalAlignment = HorizontalAlignment.Left
        };
        grid.Children.Add(lblBackBtn);
        lblBackBtn.Click += backBtn_Click;

        // Content Panel
        TheContentPanel.Children.Add(grid);
    }

    private void backBtn_Click(object sender, RoutedEventArgs e)
    {
        // Going back reloads data for the validity time of the model currently shown.
        var validityTime = Model.ValidityTime;
        WaitLoader.ReloadData(validityTime);
    }

    private void OnChangeDate(object sender, RoutedEventArgs e)
    {
        // The stored time is converted to local time for the selector, and hour selection is
        // enabled. No date limits are set.
        var dateSelector = new DateSelector
        {
            AllowHourSelection = true,
            SelectedDate = Model.ValidityTime.ToLocalTime()
        };
        dateSelector.InitTimePanel();
        var dlg = new ModernDialog
        {
            Title = "Select a new date",
            Content = dateSelector
        };
        dlg.Buttons = [dlg.OkButton, dlg.CancelButton];
        dateSelector.OkBtn = dlg.OkButton;

        dlg.ShowDialog();
        if (dlg.DialogResult != null && dlg.DialogResult.Value) //User pressed ok
        {
            var selectedDate = dateSelector.GetSelectedDateTime();
            ChangeValidityDate(selectedDate);
        }
    }

    private void ChangeValidityDate(DateTime selectedDate)
    {
        WaitLoader.BeginLoadHistory(selectedDate);
    }

    public void Reset()
    {
        foreach (var child in TheContentPanel.Children)
        {
            if (child is GroupedTableViewer)
            {
                (child as GroupedTableViewer).Reset();
            }
        }

        TheContentPanel.Children.Clear();
    }

    /// <summary>
    /// Setting false does not stop a running timer; its tick later sees the flag is false and skips
    /// the refresh. Each true assignment starts a new timer.
    /// </summary>
    public bool IsAutoRefresh
    {
        get => _isAutoRefresh;
        set
        {
            _isAutoRefresh = value;
            if (_isAutoRefresh)
            {
                SetNextUpdateEvent();
            }
        }
    }

    private void SetNextUpdateEvent()
    {
        var defLocalInterval = new TimeSpan(0, 20, 0);
        _timer = new DispatcherTimer();
        _timer.Interval = defLocalInterval;
        _timer.Tick += OnAutoRefreshEvent;
        _timer.Start();
    }

    /// <summary>
    /// The timer is one-shot: it is stopped and unhooked on its first tick and is restarted only by
    /// setting IsAutoRefresh to true again.
    /// </summary>
    private void OnAutoRefreshEvent(object sender, EventArgs e)
    {
        _timer.Stop();
        _timer.Tick -= OnAutoRefreshEvent;
        if (IsAutoRefresh)
        {
            DoRefresh();
        }
    }

    public GroupedHourlySummaryTableLoader RefreshLink { get; set; }

    private void OnRefreshToolButton(object sender, RoutedEventArgs e)
    {
        DoRefresh();
    }

    /// <summary>
    /// The link is taken and cleared before Reload, so each assigned RefreshLink produces at most
    /// one reload.
    /// </summary>
    private void DoRefresh()
    {
        var r = RefreshLink;
        RefreshLink = null;
        if (r == null)
        {
            return;
        }

        r.Reload();
    }

    private void OnDownload(object sender, RoutedEventArgs e)
    {
        try
        {
            var options = new DataExportOptions();

            options.HourlyModel = Model;
            var dlg = new ModernDialog
            {
                Title = "Export Data",
                Content = options
            };
            dlg.Buttons = [dlg.CloseButton];
            dlg.ShowDialog();
        }
        catch (Exception)
        {
            // Failures only show a message box and are not logged.
            MessageBox.Show("An error occurred.");
        }
    }
}
