/*
 * Hosts one chart product: when the control loads, it takes chart XML from either OverrideTemplate
 * or a preprocessed live product summary, builds the visual tree with ChartAssembler, loads the
 * data, and shows the result as a graph or a table. Toolbar events then drive zoom, the
 * graph/table toggle, image or spreadsheet export, printing, and saving the current definition to
 * My EcoConnect. Zoom is held in one ScaleTransform that stays attached to ScalablePanel across
 * reloads. Printing and image export move ChartOuterFrame out of ScalablePanel into an off-screen
 * container and put it back in a finally block. After each successful load, a 20-minute
 * DispatcherTimer schedules the next reload, and Dispose stops it.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ChartViewer.Assembler;
using ChartViewer.Components.UIForms;
using ChartViewer.Containers;
using ChartViewer.DataTable;
using ChartViewer.Export;
using ChartViewer.Model;
using ChartViewer.Preprocessor;
using EcChartDefinition;
using EcChartDefinition.DataSource;
using EcChartDefinition.Resources;
using GalaSoft.MvvmLight.Ioc;
using System.Windows.Threading;

namespace ChartViewer
{
    public partial class ChartContainer : UserControl, IProductModel, IDisposable
    {
        /// <summary>
        /// Pending auto-refresh timer. It is null when no refresh is scheduled, is replaced by
        /// SetNextRefreshEvent after each successful load, and is cleared by OnAutoRefreshEvent
        /// before it reloads.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Whether the toolbar is expanded; OnToggleTools flips it after starting the matching
        /// height animation.
        /// </summary>
        private bool _toolsVisible;
        /// <summary>
        /// Guards BeginToLoadingChart so a repeated Loaded event does not start a second load; it
        /// is reset to false when a load fails so a later attempt can run.
        /// </summary>
        private bool _isInitialised;
        /// <summary>
        /// True while the table container is shown. It sends export to the table exporter instead
        /// of the image exporter, and makes a date-range selection rebuild the table.
        /// </summary>
        protected bool IsViewingTable;


        /// <summary>
        /// Filled by LoadChart from the product catalogue; it stays null when the chart comes from
        /// OverrideTemplate, which is why export and the legend fall back to other names.
        /// </summary>
        private ProductSummary ProductSummary { get; set; }

        /// <summary>
        /// Must be positive unless OverrideTemplate is set; otherwise BeginToLoadingChart does
        /// nothing and LoadChart reports an error for zero.
        /// </summary>
        public long ProductId { get; set; }
        /// <summary>
        /// Root frame produced by ChartAssembler and hosted in ScalablePanel; print and image
        /// export temporarily reparent it.
        /// </summary>
        public DockPanel ChartOuterFrame { get; set; }
        public BandedChart DefinitionDoc { get; set; }
        /// <summary>
        /// Passed to ChartAssembler on every load, together with ValidityEnd.
        /// </summary>
        public DateTime? ValidityStart { get; set; }
        public DateTime? ValidityEnd { get; set; }
        /// <summary>
        /// When set, every MintakaDataSource in the loaded definition is told to request this
        /// analysis time.
        /// </summary>
        public DateTime? AnalysisTime { get; set; }
        /// <summary>
        /// Copied into each new ChartVisualModel that LoadChart creates.
        /// </summary>
        public bool IsFixedViewport { get; set; }


        /// <summary>
        /// Replaced by a fresh instance on every LoadChart; the initial empty instance is what
        /// handlers see before the first load completes.
        /// </summary>
        private ChartVisualModel _model = new ChartVisualModel();
        /// <summary>
        /// Single transform shared by every load: LoadChart assigns it as
        /// ScalablePanel.LayoutTransform, and the zoom handlers only change its scales, so a zoom
        /// of 150 gives ScaleX = ScaleY = 1.5 and survives a reload.
        /// </summary>
        private readonly ScaleTransform _windowScaleTransform = new ScaleTransform(1.0, 1.0);
        /// <summary>
        /// Zoom as a percentage; 100 means unscaled.
        /// </summary>
        private double _currentZoom = 100.0;
        /// <summary>
        /// True at first so the first load fetches the product summary; after that,
        /// OnAutoRefreshEvent sets it from RequireRefresh, and when it is false LoadChart reuses
        /// the cached ProductSummary.
        /// </summary>
        private bool _requireRefreshSummary = true;

        /// <summary>
        /// The template to open this product with.  If this is set the initialisation
        /// Guid will be ignored.
        /// </summary>
        public string OverrideTemplate { get; set; } = "";

        /// <summary>
        /// Whether to auto refresh this product on a schedule if the product is not frozen.
        /// </summary>
        public bool AutoRefreshEnabled { get; set; } = true;

        /// <summary>
        /// Starts with the chart hidden and disabled and the loading message showing; the load
        /// itself waits for the Loaded event, so ProductId or OverrideTemplate can be set after
        /// construction.
        /// </summary>
        public ChartContainer()
        {
            InitializeComponent();
            ChartContainerGrid.Visibility = Visibility.Hidden;
            ChartContainerGrid.IsEnabled = false;
            ErrorMessage.Visibility = Visibility.Collapsed;
            LoadingMessage.Visibility = Visibility.Visible;      
            Loaded += ChartContainerLoaded;
            PreviewMouseWheel += ChartContainerPreviewMouseWheel;

            // Each toolbar action is routed to a handler in this class; none of them runs until a
            // load has built _model.
            ToolbarMain.ViewTable += OnToggleTable;
            ToolbarMain.SelectDateRange += OnSelectDateRange;
            ToolbarMain.Zoom += ToolbarMainZoom;
            ToolbarMain.AddToMyEc += AddCurrentToMyEc;
            ToolbarMain.Print += ToolbarMainPrint;
            ToolbarMain.Export += ToolbarMainExport;
            ToolbarMain.Tools += ToolbarMainTools;

            // Mouse down is only used for the Ctrl+middle-click zoom reset.
            MouseDown += ChartContainerMouseDown;
        }

        /// <summary>
        /// Edits a clone of ToolsViewModel. While the dialog is open, the two change events apply
        /// settings to the plots at once; only an OK result makes the clone the model's
        /// ToolsViewModel. The handlers are detached afterwards so the clone stops driving the
        /// chart.
        /// </summary>
        private void ToolbarMainTools(object sender, RoutedEventArgs e)
        {
            ModernDialog dialog = new ModernDialog();
            dialog.Title = "Change chart settings";

            var form = new Components.UIForms.ChartTools();
            var editModel = _model.ToolsViewModel.Clone();
            editModel.EnableDefaultNowMarkerChanged += EnableDefaultNowMarkerChanged;
            editModel.ShowAllDataSeriesChanged += ShowAllDataSeriesChanged;

            form.DataContext = editModel;

            dialog.Content = form;

            

            // Only the OK button is offered, so a false result comes only from closing the dialog
            // some other way.
            dialog.Buttons = new[] { dialog.OkButton };

            var dialogResult = dialog.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value)
            {
                _model.ToolsViewModel = editModel;
            }

            editModel.EnableDefaultNowMarkerChanged -= EnableDefaultNowMarkerChanged;
            editModel.ShowAllDataSeriesChanged -= ShowAllDataSeriesChanged;
        }

        /// <summary>
        /// Copies the ShowAllDataSeries flag onto every plot, then invalidates each canvas so the
        /// change is drawn without a reload.
        /// </summary>
        private void ShowAllDataSeriesChanged(object sender, EventArgs e)
        {
            ChartToolsViewModel model = sender as ChartToolsViewModel;
            if (model == null) return;

            var val = model.ShowAllDataSeries;

            foreach (var plot in _model.AllPlots)
            {
                plot.ShowAllSeries = val;
            }

            foreach (var canvas in _model.AllPlotCanvases)
            {
                canvas.InvalidateVisual();
            }
        }

        /// <summary>
        /// Sets the flag on each canvas and also on the chart definition, so a definition
        /// serialized later, for example to My EcoConnect, carries it. If there are no canvases,
        /// the definition is left unchanged.
        /// </summary>
        private void EnableDefaultNowMarkerChanged(object sender, EventArgs e)
        {
            ChartToolsViewModel model = sender as ChartToolsViewModel;
            if (model == null) return;

            var val = model.EnableDefaultNowMarker;

            foreach (var canvas in _model.AllPlotCanvases)
            {
                canvas.EnableDefaultNowMarker = val;
                _model.ChartDefinition.EnableDefaultNowMarker = val;
                canvas.InvalidateVisual();
            }
        }

        /// <summary>
        /// Makes the chart visible but keeps it disabled while data is still loading.
        /// </summary>
        internal void ShowChart()
        {
            ChartContainerGrid.Visibility = Visibility.Visible;
            ChartContainerGrid.IsEnabled = false;
        }

        /// <summary>
        /// Called once data has loaded: enables the chart and hides the loading message.
        /// </summary>
        internal void EnableChart()
        {
            ChartContainerGrid.Visibility = Visibility.Visible;
            ChartContainerGrid.IsEnabled = true;
            LoadingMessage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Replaces the chart with the error panel showing the given message.
        /// </summary>
        private void InvokeError(string message)
        {
            ErrorBlock.Text = message;
            ChartContainerGrid.Visibility = Visibility.Collapsed;
            ChartContainerGrid.IsEnabled = true;
            LoadingMessage.Visibility = Visibility.Collapsed;
            ErrorMessage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Raised at the end of a successful LoadChart with the chart frame and the controlling
        /// forecast data source's product id, which may be null.
        /// </summary>
        public event EventHandler<ReportViewerEventArgs> ViewLoadedCompleted;
        /// <summary>
        /// Raised from LoadChart's catch block after the error panel is shown.
        /// </summary>
        public event EventHandler ViewLoadOnError;

        /// <summary>
        /// Opens export options in table mode. Only an explicit false result cancels; any other
        /// result goes on to ExportGrid.
        /// </summary>
        private void MainExportTable()
        {
            ModernDialog dialog = new ModernDialog();
            
            dialog.Title = "Export Data";

            ExportOptions form = new ExportOptions();
            ExportTaskModel workModel = new ExportTaskModel(true);
            form.Model = workModel;

            dialog.Content = form;
            dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
            var dialogResult = dialog.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value == false)
                return;

            ExportGrid(workModel);
        }

        /// <summary>
        /// Picks the table builder in priority order: climatology mode first, then the default
        /// table when the definition asks for one, otherwise the custom table. Any failure,
        /// including an unknown file extension, is logged and reported with a message box.
        /// </summary>
        private void ExportGrid(ExportTaskModel model)
        {
            try
            {
                TableDisplayModel gridData;

                if (_model.CommonAxis.ClimatologyMode)
                    gridData = TableDisplayModel.BuildClimatologyTable(_model);
                else if (_model.ChartDefinition.TableDefinition.CreateDefault)
                    gridData = TableDisplayModel.BuildDefaultTable(_model);
                else
                    gridData = TableDisplayModel.BuildCustomTable(_model);

                // The forecast model name is only filled in, in upper case, when the summary says
                // it is a forecast; otherwise it is null.
                var exporter = new ExcelExporter()
                {
                    TaskModel = model,
                    TableData = gridData,
                    ForecastModel = ProductSummary?.IsForecast == true ?
                            (ProductSummary as ForecastProductSummary)?.ForecastModel?.Name?.ToUpper() : null
                };

                // With a summary, names come from it. Without one (override template), the product
                // name comes from the My EcoConnect object and the locations of all source
                // products are looked up and joined, so two sources give "A,B".
                if (ProductSummary != null)
                {
                    exporter.ProductName = ProductSummary.Name;
                    exporter.LocationName = ProductSummary.Location.Name;
                }
                else
                {
                    exporter.ProductName = this.MyEcInfoObject?.Name;
                    var locations = ServiceLocator.Current.GetInstance<IProductCatalogueService>().GetLocationNames(_model.DataSourcesManager.SourceProductIds);
                    exporter.LocationName = string.Join(",", locations.Values);
                }

                // Clipboard export ignores DestFilename entirely.
                if (model.ToClipboard)
                {
                    exporter.ToClipboard();
                    return;
                }

                // The extension check ignores case: "Data.XLS" goes to WriteFile and ".csv" goes
                // to WriteCsvFile. Any other ending, including ".xlsx", reaches the exception
                // below.
                if (model.DestFilename.ToLower().EndsWith(".xls"))
                {
                    exporter.WriteFile();
                }
                else if (model.DestFilename.ToLower().EndsWith(".csv"))
                {
                    exporter.WriteCsvFile();
                }
                else
                {
                    throw new Exception("Unknown file type.");
                }
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error exporting chart image.");

                MessageBox.Show("An error occurred exporting this table.");
            }
        }

        /// <summary>
        /// Export acts on whichever view is showing: the table's data or the chart image.
        /// </summary>
        private void ToolbarMainExport(object sender, RoutedEventArgs e)
        {
            if (IsViewingTable)
            {
                MainExportTable();
                return;
            }

            MainExportImage();
        }

        /// <summary>
        /// Opens export options in image mode; as with table export, only an explicit false result
        /// cancels.
        /// </summary>
        private void MainExportImage()
        {
            ModernDialog dialog = new ModernDialog();
            dialog.Title = "Export Chart";

            ExportOptions form = new ExportOptions();
            ExportTaskModel workModel = new ExportTaskModel(false);
            form.Model = workModel;

            dialog.Content = form;
            dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
            var dialogResult = dialog.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value == false)
                return;

            ExportImage(workModel);
        }

        /// <summary>
        /// Renders the chart to a bitmap by reparenting ChartOuterFrame into a bordered DockPanel
        /// with the legend docked at the bottom, laying that out at a fixed size, and rendering it
        /// off-screen. The finally block always returns the frame to ScalablePanel; if rendering
        /// fails, the method returns null.
        /// </summary>
        private RenderTargetBitmap GetChartBitmap()
        {
            var oldTransform = ChartOuterFrame.RenderTransform;
            var legend = GetLegend();
            DockPanel.SetDock(legend, Dock.Bottom);

            DockPanel printContainer = new DockPanel();
            printContainer.LastChildFill = true;

            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = Brushes.Black;
            border.Padding = new Thickness(5);
            RenderTargetBitmap bitmap = null;

            try
            {
                // Layout size in device-independent units; rendering at 192 DPI doubles it to a
                // 3072×1920 pixel bitmap.
                var paperSize = new Size(1536, 960);

                // A WPF element can have only one parent, so the frame must leave ScalablePanel
                // before it can become the border's child.
                ScalablePanel.Children.Remove(ChartOuterFrame);
                border.Child = ChartOuterFrame;

                printContainer.Children.Add(legend);
                printContainer.Children.Add(border);

                border.Margin = new Thickness(48);
                legend.Margin = new Thickness(19.2);

                printContainer.Background = Brushes.White;
                // The container is never part of the window's visual tree, so it has to be
                // measured and arranged by hand or it would render with no size.
                printContainer.Measure(paperSize);
                printContainer.Arrange(new Rect(new Point(0, 0), paperSize));
                ContainerVisual containerVisual = new ContainerVisual();
            
                containerVisual.Children.Add(printContainer);
                
                // Twice the layout size at twice the standard 96 DPI keeps the 1536×960 layout but
                // at double resolution.
                bitmap = new RenderTargetBitmap((int)paperSize.Width * 2, (int)paperSize.Height * 2, 192.0, 192.0,
                    PixelFormats.Default);
                bitmap.Render(containerVisual);
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error printing chart.");
            }
            finally
            {
                // Detaching from the border has to happen before re-adding to ScalablePanel for
                // the same single-parent reason. The Contains check avoids a double add if the
                // failure happened before the frame was removed.
                if (Equals(border.Child, ChartOuterFrame))
                {
                    border.Child = null;
                }

                if (!ScalablePanel.Children.Contains(ChartOuterFrame))
                {
                    ScalablePanel.Children.Add(ChartOuterFrame);
                }

                ChartOuterFrame.RenderTransform = oldTransform;
                ScalablePanel.InvalidateVisual();
            }

            return bitmap;
        }

        /// <summary>
        /// Writes the rendered chart to the clipboard or to a file. ExportFileType must be exactly
        /// "jpg" or "png" (case-sensitive); any other value returns without writing. The encoded
        /// bytes are read back with System.Drawing, which then writes DestFilename.
        /// </summary>
        private void ExportImage(ExportTaskModel exportTask)
        {
            RenderTargetBitmap bitmap = GetChartBitmap();

            if (exportTask.ToClipboard)
            {
                Clipboard.SetImage(bitmap);
                return;
            }

            var filename = exportTask.DestFilename;

            BitmapEncoder encoder;

            if (exportTask.ExportFileType.Equals("jpg"))
            {
                encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
            }
            else if (exportTask.ExportFileType.Equals("png"))
            {
                encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
            }
            else
            {
                return;
            }

            MemoryStream ms = new MemoryStream();
            encoder.Save(ms);
            ms.Position = 0;

            var exportImage = System.Drawing.Image.FromStream(ms);
            exportImage.Save(filename);
        }

        private void ToolbarMainPrint(object sender, RoutedEventArgs e)
        {
            PrintChart();
        }

        private void PrintChart()
        {
            Print();
        }

        /// <summary>
        /// Builds the two-line caption used by print and image export. The title is the chart
        /// header's caption, or the product name when that is empty; the second line is the local
        /// print time as day-abbreviated month-year and 24-hour hours:minutes.
        /// </summary>
        private StackPanel GetLegend()
        {
            var chartTitle = _model.ChartDefinition.ChartHeader?.Caption;

            var legend = new StackPanel();
            legend.Orientation = Orientation.Vertical;
            legend.HorizontalAlignment = HorizontalAlignment.Center;
            legend.Children.Add(new TextBlock()
            {
                FontWeight = FontWeights.Bold,
                FontSize = 16,
                Text = string.IsNullOrEmpty(chartTitle) ? ProductSummary?.Name : chartTitle,
                HorizontalAlignment = HorizontalAlignment.Center
            });
            legend.Children.Add(new TextBlock()
            {
                FontWeight = FontWeights.Bold,
                FontSize = 12,
                Text = "(Printed " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm") + ")",
                HorizontalAlignment = HorizontalAlignment.Center
            });
            legend.Margin = new Thickness(10);

            return legend;
        }

        /// <summary>
        /// Same reparent-and-restore pattern as GetChartBitmap, with the layout and printing done
        /// by HandlePrintJob. The finally block also covers a cancelled print dialog, where
        /// HandlePrintJob returns before moving anything.
        /// </summary>
        private void Print()
        {
            var oldTransform = ChartOuterFrame.RenderTransform;
            var legend = GetLegend();
            DockPanel.SetDock(legend, Dock.Bottom);

            DockPanel printContainer = new DockPanel();
            printContainer.LastChildFill = true;

            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = Brushes.Black;
            border.Padding = new Thickness(5);
            
            try
            {
                HandlePrintJob(printContainer, border, ChartOuterFrame, legend);
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error printing chart.");
            }
            finally
            {
                if (Equals(border.Child, ChartOuterFrame))
                {
                    border.Child = null;
                }

                if (!ScalablePanel.Children.Contains(ChartOuterFrame))
                {
                    ScalablePanel.Children.Add(ChartOuterFrame);
                }

                ChartOuterFrame.RenderTransform = oldTransform;
                ScalablePanel.InvalidateVisual();
            }
        }

        /// <summary>
        /// Asks for a printer, forces landscape, and scales the chart uniformly to fit the
        /// printable area left after the legend. For example, a 1000×700 area with a 40-high legend
        /// leaves 990×650; a 1200×600 chart gives ratios 0.825 and about 1.083, so it is scaled by
        /// 0.825.
        /// </summary>
        private void HandlePrintJob(DockPanel printContainer, Border border, DockPanel chartOuterFrame,
            StackPanel legend)
        {
            PrintDialog pd = new PrintDialog();

            // bring up the print dialog
            var printed = pd.ShowDialog();
            // A cancelled or closed dialog returns before the visual tree is touched.
            if (!printed.GetValueOrDefault())
            {
                return;
            }

            // force page orientation
            pd.PrintTicket.PageOrientation = PageOrientation.Landscape;

            FrameworkElement element = chartOuterFrame;

            // calculate the "usable" width of the page
            PrintCapabilities capabilities = pd.PrintQueue.GetPrintCapabilities(pd.PrintTicket);

            // Without a reported imageable area there is no size to fit to, so nothing is printed.
            if ((object)capabilities.PageImageableArea == null)
            {
                return;
            }

            // The usable page size is taken as extent minus origin in each direction.
            var w11 = capabilities.PageImageableArea.ExtentWidth - capabilities.PageImageableArea.OriginWidth;
            var h11 = capabilities.PageImageableArea.ExtentHeight - capabilities.PageImageableArea.OriginHeight;
            var paperSize = new Size(w11, h11);

            var chartSize = new Size(element.ActualWidth, element.ActualHeight);
            legend.Measure(paperSize);
            var legendHeight = legend.DesiredSize.Height;
            // 10 units are reserved in each direction, and the legend's measured height is also
            // removed from the height.
            var areaSize = new Size(w11 - 10, h11 - (10 + legendHeight));

            var t = element.LayoutTransform;

            // Taking the smaller ratio keeps the aspect ratio, so the chart fits in both
            // directions.
            var ratio = Math.Min(areaSize.Width / chartSize.Width, areaSize.Height / chartSize.Height);

            // Removed from ScalablePanel before becoming the border's child, because it can have
            // only one parent.
            ScalablePanel.Children.Remove(ChartOuterFrame);
            element.LayoutTransform = new ScaleTransform(ratio, ratio);
            border.Child = element;

            // Scale the visual container

            printContainer.Children.Add(legend);
            printContainer.Children.Add(border);

            printContainer.Margin = new Thickness(48);

            // Measured and arranged against the page size because the container is not part of any
            // window.
            printContainer.Measure(paperSize);
            printContainer.Arrange(new Rect(new Point(0, 0), paperSize));
            ContainerVisual containerVisual = new ContainerVisual();
            containerVisual.Children.Add(printContainer);

            pd.PrintVisual(containerVisual, "EcoConnect");

            // Restores the on-screen layout transform once the job is sent; Print's finally block
            // then puts the frame back in ScalablePanel.
            element.LayoutTransform = t;
        }

        /// <summary>
        /// Ctrl+middle-click resets zoom to 100% and syncs the toolbar's zoom display.
        /// </summary>
        private void ChartContainerMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
                {
                    _currentZoom = 100.0;
                    _windowScaleTransform.ScaleX = 1.0;
                    _windowScaleTransform.ScaleY = 1.0;
                    ToolbarMain.ZoomFactor = _currentZoom;
                }
            }
        }

        /// <summary>
        /// Takes the percentage from the toolbar, so 80 becomes a scale of 0.8; no limits are
        /// applied on this path.
        /// </summary>
        private void ToolbarMainZoom(object sender, RoutedEventArgs e)
        {
            _currentZoom = ToolbarMain.ZoomFactor;
            double ratio = _currentZoom / 100;
            _windowScaleTransform.ScaleX = ratio;
            _windowScaleTransform.ScaleY = ratio;
        }

        /// <summary>
        /// Ctrl+wheel steps zoom by 10 percentage points. Each limit is checked before the step, so
        /// from 200 one more notch gives 210, and from 30 one gives 20; beyond those, further
        /// notches are ignored.
        /// </summary>
        private void ChartContainerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // If control isn't down, ignore
            if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0) return;

            // A zero Delta matches neither branch and just reapplies the current scale.
            if (e.Delta > 0)
            {
                if (_currentZoom > 200.0) return;
                _currentZoom += 10;
            }
            else if (e.Delta < 0)
            {
                if (_currentZoom < 30.0) return;
                _currentZoom -= 10;
            }

            double ratio = _currentZoom / 100;
            _windowScaleTransform.ScaleX = ratio;
            _windowScaleTransform.ScaleY = ratio;
            ToolbarMain.ZoomFactor = _currentZoom;
        }

        /// <summary>
        /// Slides the toolbar open to 38 units in 200 ms, or closed to 0 in 150 ms.
        /// </summary>
        private void OnToggleTools(object sender, RoutedEventArgs e)
        {
            if (_toolsVisible)
            {
                AnimateCloseElement(ToolbarMain, 150);
                _toolsVisible = false;
            }
            else
            {
                AnimateOpenElement(ToolbarMain, 38, 200);
                _toolsVisible = true;
            }
        }

        /// <summary>
        /// Animates Height from its current rendered height to destHeight. On completion, the same
        /// value is also set as the local Height, so the base value matches what the held animation
        /// shows.
        /// </summary>
        private void AnimateOpenElement(FrameworkElement target, double destHeight, int millis)
        {

            //Get current height;
            double currentHeight = target.ActualHeight;

            DoubleAnimation heightAnimation = new DoubleAnimation();
            heightAnimation.From = currentHeight;
            heightAnimation.To = destHeight;
            heightAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, millis));

            heightAnimation.Completed += (o, args) => { target.Height = destHeight; };

            target.BeginAnimation(FrameworkElement.HeightProperty, heightAnimation);
        }

        /// <summary>
        /// Same as AnimateOpenElement, with a fixed target height of 0.
        /// </summary>
        private void AnimateCloseElement(FrameworkElement target, int millis)
        {

            //Get current height;
            double currentHeight = target.ActualHeight;
            double destHeight = 0;

            DoubleAnimation heightAnimation = new DoubleAnimation();
            heightAnimation.From = currentHeight;
            heightAnimation.To = destHeight;
            heightAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, millis));

            heightAnimation.Completed += (o, args) => { target.Height = destHeight; };

            target.BeginAnimation(FrameworkElement.HeightProperty, heightAnimation);
        }

        /// <summary>
        /// Loaded can fire again if the control re-enters the tree; BeginToLoadingChart's guard
        /// keeps that from reloading.
        /// </summary>
        private void ChartContainerLoaded(object sender, RoutedEventArgs e)
        {
            BeginToLoadingChart();
        }

        /// <summary>
        /// Clearing ProductId and OverrideTemplate stops BeginToLoadingChart from starting, and
        /// turning off AutoRefreshEnabled makes a later SetNextRefreshEvent, such as from a load
        /// still in progress, return without scheduling. The current timer is then detached and
        /// stopped.
        /// </summary>
        public void Dispose()
        {
            ProductId = 0;
            OverrideTemplate = null;
            AutoRefreshEnabled = false;

            if (_timer == null) return;
            _timer.Tick -= OnAutoRefreshEvent;
            _timer.Stop();
        }

        /// <summary>
        /// Reload bypasses the _isInitialised guard and always calls LoadChart.
        /// </summary>
        private void OnReloadClick(object sender, RoutedEventArgs e)
        {
            LoadChart();
        }

        /// <summary>
        /// Starts the first load once, and only when there is something to load: a positive
        /// ProductId or a non-empty OverrideTemplate.
        /// </summary>
        public void BeginToLoadingChart()
        {
            if (_isInitialised || (ProductId <= 0 && string.IsNullOrEmpty(OverrideTemplate)))
                return;

            _isInitialised = true;

            try
            {
                LoadChart();
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error loading chart.");
                _isInitialised = false;
            }
        }

        /// <summary>
        /// Full load sequence: get the template XML, parse it into the definition, create a fresh
        /// model, build the visual tree, show the chart disabled, load data, hand the model to the
        /// table, enable, restore table mode if saved, raise ViewLoadedCompleted, and schedule the
        /// next refresh. Any exception shows the error panel, raises ViewLoadOnError and clears
        /// _isInitialised.
        /// </summary>
        public async void LoadChart()
        {
            try
            {
                // Clearing the panel makes the empty-panel check below add the newly built frame.
                ScalablePanel.Children.Clear();
                LoadingMessage.Visibility = Visibility.Visible;
                ErrorMessage.Visibility = Visibility.Collapsed;
                EcoConnectXmlPreprocessor xmlPreprocessor = new EcoConnectXmlPreprocessor();
                string templateXml;

                // if override template is specified, use that and ignore all else.
                if (!string.IsNullOrWhiteSpace(OverrideTemplate))
                {
                    templateXml = OverrideTemplate;
                }
                else
                {
                    // Only zero is rejected here; without a template there is no other way to find
                    // the product.
                    if (this.ProductId == 0)
                    {
                        this.InvokeError("Could not load product definition");
                        return;
                    }

                    var core = SimpleIoc.Default.GetInstance<IProductCatalogueService>();

                    // When an auto-refresh decided the summary is still current, the cached one is
                    // reused, but the template is still reprocessed from it.
                    if (_requireRefreshSummary)
                    {
                        this.ProductSummary = await core.GetLiveProductSummary(this.ProductId);
                    }                   

                    templateXml = await xmlPreprocessor.GetProcessedTemplateForEcProduct(this.ProductSummary);
                }

                // The parsed definition is shared: the assembler, the data sources and later saves
                // all read it through _model.ChartDefinition.
                var doc = xmlPreprocessor.ChartFromTemplate(templateXml);
                _model = new ChartVisualModel()
                {
                    IsFixedViewport = this.IsFixedViewport,
                };
                _model.XmlSource = templateXml;
                _model.ChartDefinition = doc;

                if (AnalysisTime.HasValue)
                {
                    foreach (var source in doc.DataSources)
                    {
                        if (source is MintakaDataSource mds)
                        {
                            mds.RequestedAnalysisTime = AnalysisTime.GetValueOrDefault();
                            mds.UseAnalysisTime = true;
                        }
                    }
                }

                var assembler = new ChartAssembler()
                {
                    Model = _model,
                    ValidityStart = this.ValidityStart,
                    ValidityEnd = this.ValidityEnd,
                };
                // The flag tells the assembler whether the chart came from an override template.
                await assembler.BuildVisualTree(!string.IsNullOrEmpty(this.OverrideTemplate));

                this.ChartOuterFrame = assembler.ChartOuterFrame;

                // Minimum size of 450×300 so a small host window cannot squeeze the chart below
                // it.
                this.ChartOuterFrame.MinHeight = 300;
                this.ChartOuterFrame.MinWidth = 450;

                this.ScalablePanel.LastChildFill = true;

                // Adds the frame only when the panel is empty, so it is never added twice.
                if (ScalablePanel.Children.Count == 0)
                {
                    ScalablePanel.Children.Add(ChartOuterFrame);
                }

                // Reattaching the shared transform keeps the user's current zoom on the rebuilt
                // chart.
                ScalablePanel.LayoutTransform = _windowScaleTransform;
                this.ShowChart();
                await _model.InitialLoadData();

                // Pass the loaded model across to the table viewer.
                this.TableViewer.Model = _model;

                this.EnableChart();

                // Calls different viewports in map plot to redraw according to new dims changed from controlling data source
                _model.MapTimeSelectorChangeEvent();

                // ShowTable and ShowGraph write ChartDisplayMode into the definition, so a saved
                // definition reopens in the view it was saved in.
                if (_model.ChartDefinition.ChartDisplayMode == ChartDisplayModeType.TableView)
                {
                    ShowTable();
                }

                var controllingProductId = _model.DataSourcesManager.ControllingForecastDataSource?.ProductId;

                this.ViewLoadedCompleted?.Invoke(this,
                    new ReportViewerEventArgs(ChartOuterFrame, controllingProductId));

                // Now set next event.
                SetNextRefreshEvent();
            }
            catch (Exception ex)
            {
                ErrorBlock.Text = "An error occurred loading this product.  Please see log for details.";
                LoadingMessage.Visibility = Visibility.Collapsed;
                ErrorMessage.Visibility = Visibility.Visible;
                var logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                logger?.LogException(ex, "Error loading chart.");
                ViewLoadOnError?.Invoke(this, new EventArgs());
                _isInitialised = false;
            }
        }

        /// <summary>
        /// The My EcoConnect record for this view; null until SetMyEcView is called or the first
        /// save creates it.
        /// </summary>
        public MyEcProduct MyEcInfoObject { get; set; }

        /// <summary>
        /// True once SetMyEcView has been called; it switches saving to the overwrite-or-copy flow.
        /// </summary>
        public bool IsMyEcView { get; set; }

        /// <summary>
        /// Creates the record only if none exists yet, taking its class from ProductSummary, so it
        /// depends on a loaded summary.
        /// </summary>
        private void CreateMyEcInfo(long defaultCategory)
        {
            if (MyEcInfoObject != null)
                return;

            this.MyEcInfoObject = new MyEcProduct
            {
                Name = "",
                CategoryId = defaultCategory,
                Description = "",
                ProductInitialisationData = "",
                MyEcProductId = 0,
                ObjectClass = this.ProductSummary.ProductClass,
                SourceProductId = null
            };
        }

        /// <summary>
        /// Marks this view as showing an existing My EcoConnect product, so a later save asks
        /// whether to overwrite it.
        /// </summary>
        public void SetMyEcView(long myEcId, long categoryId, string prodClass, string name)
        {
            this.MyEcInfoObject = new MyEcProduct
            {
                Name = name,
                CategoryId = categoryId,
                Description = "",
                ProductInitialisationData = "",
                MyEcProductId = myEcId,
                ObjectClass = prodClass,
                SourceProductId = null
            };

            this.IsMyEcView = true;
        }

        /// <summary>
        /// Decides the date range to store unless the chart is in climatology mode. The question is
        /// only asked when the range was changed from the default: Yes stores the current local min
        /// and max, and any other outcome resets to the default range. The definition is then
        /// serialized into ProductInitialisationData.
        /// </summary>
        private void UpdateMyEcObjectFromView()
        {
            if (!this._model.CommonAxis.ClimatologyMode)
            {
                var specificRange = MessageBoxResult.No;
                if (!_model.CommonAxis.DefaultRangeSet)
                {
                    specificRange = ModernDialog.ShowMessage(
                    "Do you always want to open this product with this date range?", "Save to My EcoConnect",
                    MessageBoxButton.YesNo);
                }

                if (specificRange == MessageBoxResult.Yes)
                {
                    var start = _model.CommonAxis.MinDateLocal;
                    var end = _model.CommonAxis.MaxDateLocal;

                    _model.ChartDefinition.SetSpecificDataRange(start, end);
                }
                else
                {
                    _model.ChartDefinition.SetDefaultDataRange();
                }
            }

            EcoConnectXmlPreprocessor preprocessor = new EcoConnectXmlPreprocessor();

            //Processed document (pure DOM) into pure xml
            var xml = preprocessor.SerializeChart(_model.ChartDefinition);
            MyEcInfoObject.ProductInitialisationData = xml;
        }

        /// <summary>
        /// Saves the current chart to My EcoConnect. For a new product, a record is created in the
        /// default category and the user is asked for a name, prefilled with the product name. For
        /// an existing one, Cancel aborts, Yes overwrites directly with the existing id, and No
        /// clears the id and asks for a name ending in "-Copy". Errors are only logged.
        /// </summary>
        private async void AddCurrentToMyEc(object sender, RoutedEventArgs e)
        {
            try
            {
                var myEcService = SimpleIoc.Default.GetInstance<IMyEcService>();

                if (myEcService == null)
                    return;

                // not already a MyEC object
                var saveNew = !IsMyEcView;
                var saveNewCopy = false;

                if (!saveNew)
                {
                    var result = ModernDialog.ShowMessage("Overwrite existing version?", "Add to My EcoConnect",
                        MessageBoxButton.YesNoCancel);
                    if (result == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    if (result == MessageBoxResult.Yes)
                    {
                        saveNewCopy = true;
                    }

                    if (result == MessageBoxResult.No)
                    {
                        // A zero id makes the save create a new product rather than update the
                        // existing one.
                        MyEcInfoObject.MyEcProductId = 0;
                    }
                }

                if (saveNew)
                {
                    var defaultCat = myEcService.GetDefaultCategory();
                    CreateMyEcInfo(defaultCat.CategoryId);
                }

                // The definition, including any date-range change, is updated before the name
                // prompt, so it stays changed even if that prompt is cancelled.
                UpdateMyEcObjectFromView();


                if (!saveNew && saveNewCopy)
                {
                    await myEcService.SaveProduct(MyEcInfoObject);
                    return;
                }

                var subForm = new NameSubForm();

                if (IsMyEcView)
                {
                    subForm.NameValue = MyEcInfoObject.Name + "-Copy";
                }
                else
                {
                    subForm.NameValue = ProductSummary.Name;
                }

                ModernDialog dialog = new ModernDialog()
                {
                    Title = "Enter a name for the product.",
                    Content = subForm
                };
                dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
                dialog.ShowDialog();

                // Cancelling the name prompt returns without saving.
                if (!dialog.DialogResult.HasValue || !dialog.DialogResult.Value)
                {
                    return;
                }

                MyEcInfoObject.Name = subForm.NameValue;

                await myEcService.SaveProduct(MyEcInfoObject);

            }
            catch (Exception ex)
            {
                // Nothing is logged if no logging service is available.
                ILoggingService logger = ServiceLocator.Current.GetInstance<ILoggingService>();
                if (logger == null)
                    return;

                logger.LogException(ex, "Error saving product to My EcoConnect.");
            }
        }

        private void OnToggleTable(object sender, RoutedEventArgs e)
        {
            if (IsViewingTable == false)
            {
                ShowTable();
            }
            else
            {
                ShowGraph();
            }
        }

        /// <summary>
        /// Starts a date-range selection on the model. In table view, a one-shot handler is also
        /// attached so the table is rebuilt when the model reports that the update has completed.
        /// </summary>
        private void OnSelectDateRange(object sender, RoutedEventArgs e)
        {
            _model.BeginSelectSpecificDateRange(sender, e);
            if (IsViewingTable)
            {
                _model.UpdatedCompleted += UpdateTableView;
            }
        }

        /// <summary>
        /// Detaches itself first so it runs once per subscription, then rebuilds the table under a
        /// wait cursor.
        /// </summary>
        private void UpdateTableView(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            _model.UpdatedCompleted -= UpdateTableView;
            ShowTable();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Switches to the table, records the mode in the definition, and disables tools, print and
        /// zoom, which act on the graph only.
        /// </summary>
        private void ShowTable()
        {
            GraphContainer.Visibility = Visibility.Collapsed;
            TableContainer.Visibility = Visibility.Visible;
            IsViewingTable = true;
            TableViewer.RefreshView();
            _model.ChartDefinition.ChartDisplayMode = ChartDisplayModeType.TableView;
            ToolbarMain.BtnTools.IsEnabled = false;
            ToolbarMain.BtnPrint.IsEnabled = false;
            ToolbarMain.ZoomIn.IsEnabled = false;
            ToolbarMain.ZoomOut.IsEnabled = false;
            ToolbarMain.ZoomSlider.IsEnabled = false;
        }

        /// <summary>
        /// Reverses ShowTable: shows the graph, records graph mode and re-enables the graph-only
        /// toolbar buttons.
        /// </summary>
        private void ShowGraph()
        {
            TableContainer.Visibility = Visibility.Collapsed;
            GraphContainer.Visibility = Visibility.Visible;
            IsViewingTable = false;
            _model.ChartDefinition.ChartDisplayMode = ChartDisplayModeType.GraphView;
            ToolbarMain.BtnTools.IsEnabled = true;
            ToolbarMain.BtnPrint.IsEnabled = true;
            ToolbarMain.ZoomIn.IsEnabled = true;
            ToolbarMain.ZoomOut.IsEnabled = true;
            ToolbarMain.ZoomSlider.IsEnabled = true;
        }

        public void InitialiseFromStateString(string state)
        {
        }

        public string StateString => "";

        public TimeSpan RefreshInterval => new TimeSpan(0);

        /// <summary>
        /// Keeps at most one pending refresh: any existing timer is stopped and detached before a
        /// new 20-minute timer is started. Nothing is scheduled while AutoRefreshEnabled is false.
        /// DispatcherTimer ticks on the UI thread, so the reload runs there too.
        /// </summary>
        private void SetNextRefreshEvent()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= OnAutoRefreshEvent;
            }

            if (!AutoRefreshEnabled)
            {
                return;
            }

            _timer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 20, 0)
            };
            _timer.Tick += OnAutoRefreshEvent;
            _timer.Start();
        }

        /// <summary>
        /// Fires once: the timer is stopped, detached and cleared before the reload, and LoadChart
        /// schedules the next one if it succeeds.
        /// </summary>
        private void OnAutoRefreshEvent(object sender, EventArgs e)
        {
            _timer.Stop();
            _timer.Tick -= OnAutoRefreshEvent;

            // Require a refresh of product summary if product information
            // has no last ingestion date or its last ingestion is older than the ingestion frequency.
            this._requireRefreshSummary = RequireRefresh(this.ProductSummary);


            _timer = null;
            LoadChart();
        }

        /// <summary>
        /// Decides whether the product summary must be fetched again. For a forecast, it is true
        /// when there is no last ingestion or when the last ingestion plus the ingest frequency is
        /// earlier than now in UTC: last 10:00, frequency 3600 seconds, at 11:05 gives true and at
        /// 10:30 gives false. A composite is true if any contained product is, and false when it
        /// has none. Any other summary, including null, gives true.
        /// </summary>
        private bool RequireRefresh(ProductSummary productSummary)
        {
            // Forecast products require a refresh when their ingestion is overdue.
            if (productSummary is ForecastProductSummary)
            {
                if (productSummary.LastIngestion is null)
                {
                    return true;
                }
                else
                {
                    return ((DateTime)productSummary.LastIngestion + TimeSpan.FromSeconds((double)productSummary.IngestFrequencySeconds) < DateTime.UtcNow);
                }
            }
            // If composite product, this uses recursion to check if any of the enclosed products require a refresh.
            if (productSummary is CompositeProductSummary compositeProductSummary)
            {
                foreach (var item in compositeProductSummary.ContainedProducts)
                {
                    if (RequireRefresh(item.Summary))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        public List<IProductViewer> Views { get; }

        public event EventHandler ModelUpdated;
    }
}
