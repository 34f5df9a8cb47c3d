/*
 * Shows one forecast page at a time as a stack of table viewers and headings in TheContentPanel.
 * InitialiseSelector fills the validity combo box with one entry per page and builds page 0. Each
 * later selection calls SelectPage, which clears the panel, rebuilds it and then raises
 * ViewLoadedCompleted with the last viewer it added. A date change goes to WaitLoader.ReloadData.
 * A refresh, either from the tool button or from the 20-minute timer, uses RefreshLink once and
 * then clears it. Model must be set before InitialiseSelector, OnChangeDate or OnDownload runs,
 * because ProductSummary and these handlers read it directly.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer;

public partial class ForecastGroupedTableListViewer
{
    private bool _isAutoRefresh;
    private DispatcherTimer _timer;

    public ForecastGroupedTableListViewer()
    {
        InitializeComponent();
    }

    public ForecastGroupedTableProductModel Model { get; set; }

    public ForecastProductSummary ProductSummary => Model.ProductSummary;

    public event EventHandler<ReportViewerEventArgs> ViewLoadedCompleted;

    public ForecastGroupedSummaryTableLoader WaitLoader { get; set; }

    /// <summary>
    /// Table viewers have their Model detached before removal; dividers and any other children are
    /// only removed.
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

    public void AddTableItem(GroupedTableViewer tableItem)
    {
        TheContentPanel.Children.Add(tableItem);
    }

    public void AddDivider(string caption)
    {
        var dividerLabel = new TextBlock
        {
            Text = caption,
            Foreground = Brushes.Black,
            Background = Brushes.White,
            HorizontalAlignment = HorizontalAlignment.Left,
            FontSize = 12,
            FontWeight = FontWeights.Bold,
            Padding = new Thickness(6, 0, 0, 3)
        };
        TheContentPanel.Children.Add(dividerLabel);
    }

    private void OnDownloadData(object sender, RoutedEventArgs e) { }

    private void OnChangeDate(object sender, RoutedEventArgs e)
    {
        var dateSelector = new DateSelector();
        dateSelector.SelectedDate = Model.ValidityStartTime;
        // The range falls back to the current UTC time when there is no summary or when a bound
        // has no value.
        var from = DateTime.UtcNow;
        if (ProductSummary is not null)
        {
            if (ProductSummary.DataStart.HasValue)
            {
                from = ProductSummary.DataStart.Value;
            }
        }
        var to = DateTime.UtcNow;
        if (ProductSummary is not null)
        {
            if (ProductSummary.LatestForecastStart.HasValue)
            {
                to = ProductSummary.LatestForecastStart.Value;
            }
        }
        // A zero-width range, such as DataStart equal to LatestForecastStart, returns without ever
        // showing the dialog.
        if (from == to)
        {
            return;
        }
        dateSelector.SetDateLimits(from, to);
        dateSelector.InitTimePanel();

        var dlg = new ModernDialog
        {
            Title = "Select a new date",
            Content = dateSelector
        };
        dlg.Buttons = [dlg.OkButton, dlg.CancelButton];
        dateSelector.OkBtn = dlg.OkButton;

        dlg.ShowDialog();
        // DialogResult is nullable, and only an explicit true (OK) triggers a reload; cancel or
        // close leaves the view unchanged.
        if (dlg.DialogResult != null && dlg.DialogResult.Value) //User pressed ok
        {
            var selectedDate = dateSelector.GetSelectedDateTime();
            ChangeValidityDate(selectedDate);
        }
    }

    private void ChangeValidityDate(DateTime selectedDate)
    {
        // The viewer does not rebuild itself here; the reload for the new date is handed to
        // WaitLoader.
        WaitLoader.ReloadData(selectedDate);
    }

    /// <summary>
    /// Unlike ClearViewerItems, this calls Reset on each table viewer instead of nulling its Model.
    /// </summary>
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
    /// Setting true creates and starts a new 20-minute timer each time; setting false stops and
    /// unhooks the current timer, if there is one.
    /// </summary>
    public bool IsAutoRefresh
    {
        get => _isAutoRefresh;
        set
        {
            _isAutoRefresh = value;
            SetNextUpdateEvent();
        }
    }

    private void SetNextUpdateEvent()
    {
        if (IsAutoRefresh == false)
        {
            if (_timer == null)
            {
                return;
            }

            _timer.Stop();
            _timer.Tick -= OnAutoRefreshEvent;
            return;
        }

        var defLocalInterval = new TimeSpan(0, 20, 0);
        _timer = new DispatcherTimer
        {
            Interval = defLocalInterval
        };
        _timer.Tick += OnAutoRefreshEvent;
        _timer.Start();
    }

    /// <summary>
    /// The timer is one-shot: it is stopped and unhooked before refreshing, so it fires once and
    /// does not restart until IsAutoRefresh is set again.
    /// </summary>
    private void OnAutoRefreshEvent(object sender, EventArgs e)
    {
        _timer.Stop();
        _timer.Tick -= OnAutoRefreshEvent;
        DoRefresh();
    }

    public ForecastGroupedSummaryTableLoader RefreshLink { get; set; }

    private void OnRefreshToolButton(object sender, RoutedEventArgs e)
    {
        DoRefresh();
    }

    /// <summary>
    /// The link is taken and cleared before Reload, so each assigned RefreshLink causes at most one
    /// reload; later refreshes do nothing until a new link is set.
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
            // Exports the page last built by SelectPage. A bad index or a null Model is caught,
            // logged and reported through a message box.
            var pageModel = Model.ForecastPages[CurrentPage];
            var dataModel = new GroupedTableProductModel
            {
                ProductId = Model.ProductId,
                ValidityTime = pageModel.ValidityTime,
                TableModels = pageModel.DataModel
            };
            var options = new DataExportOptions
            {
                Model = dataModel
            };
            var dlg = new ModernDialog
            {
                Title = "Export data",
                Content = options
            };
            dlg.Buttons = [dlg.CloseButton];
            dlg.ShowDialog();
        }
        catch (Exception ex)
        {
            ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, "An error occurred:");
            MessageBox.Show("An error occurred.");
        }
    }

    private int CurrentPage { get; set; }

    public void SelectDefaultPage()
    {
        SelectPage(0);
    }

    /// <summary>
    /// If pageNo is out of range, including the -1 a combo box reports with no selection, the
    /// method returns early. The finally block still raises ViewLoadedCompleted, with a null panel.
    /// </summary>
    private void SelectPage(int pageNo)
    {
        Control loadedPanel = null;
        try
        {
            if (pageNo < 0 || pageNo > Model.ForecastPages.Count - 1)
            {
                return;
            }

            CurrentPage = pageNo;
            var selectedPage = Model.ForecastPages[pageNo];
            // Clear
            ClearViewerItems();
            // A page holding exactly one table is shown directly, headed by its own caption
            // instead of region groups.
            if (selectedPage.DataModel.Count == 1)
            {
                var model = selectedPage.DataModel[0];
                if (model != null)
                {
                    AddDivider(model.Caption);
                    var viewer = new GroupedTableViewer
                    {
                        IsForecast = true,
                        Model = model
                    };
                    AddTableItem(viewer);
                    loadedPanel = viewer;
                    loadedPanel.Width = viewer.Width;
                    // The height is 27 per row plus 3 extra rows when there are fewer than 3 rows,
                    // else plus 2. For example, 2 rows give (2+3)*27=135 and 10 rows give
                    // 12*27=324.
                    loadedPanel.Height = (model.Table.DefaultView.Count < 3 ? model.Table.DefaultView.Count + 3 : model.Table.DefaultView.Count + 2) * 27;
                }

                // This early return still runs the finally block, so listeners receive the single
                // viewer.
                return;
            }

            // Listed in order of regions
            foreach (var type in Enum.GetValues(typeof(RegionType)).Cast<RegionType>())
            {
                //Put a heading in for this type
                var firstSet = true;
                // Groups follow the declaration order of RegionType. Tables are matched to regions
                // by caption equal to region name, so regions without a table are skipped and a
                // type's heading appears only if at least one table is found.
                foreach (var region in RawDataRegions.Regions.Where(r => r.RegionType == type))
                {
                    var vm = selectedPage.DataModel.FirstOrDefault(p => p.Caption == region.Name);
                    if (vm?.Table == null)
                    {
                        continue;
                    }

                    if (firstSet)
                    {
                        AddDivider(type.GetAttribute<System.ComponentModel.DataAnnotations.DisplayAttribute>().Name);
                        firstSet = false;
                    }

                    var viewer = new GroupedTableViewer
                    {
                        IsForecast = true,
                        Model = vm
                    };
                    AddTableItem(viewer);
                    // No size is set in this path; loadedPanel ends as the last viewer added, or
                    // null if none matched.
                    loadedPanel = viewer;
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Listeners are notified even after an exception in the try block, because that
            // exception is swallowed silently.
            ViewLoadedCompleted?.Invoke(this, new ReportViewerEventArgs(loadedPanel));
        }
    }

    public void InitialiseSelector()
    {
        var title = $"Choose validity date for forecast (produced on {Model.AnalysisTimeLocalString}).";
        ForecastTitleBlock.Text = title;
        // Entries are numbered from 1 while indexes start at 0, so "[1] - ..." is page 0 and the
        // combo index equals the page index.
        int i = 1;
        foreach (var f in Model.ForecastPages)
        {
            string s = $"[{i.ToString()}] - {f.ValidityTimeLocalString}";
            ValiditySelector.Items.Add(s);
            i++;
        }

        ValiditySelector.SelectedIndex = 0;
        SelectPage(0);
    }

    private void OnSelectPage(object sender, SelectionChangedEventArgs e)
    {
        int selectedPage = ValiditySelector.SelectedIndex;
        SelectPage(selectedPage);
    }
}
