/*
 * Builds a forecast risk table at run time from the view model's selected table model, with one
 * GridView column per column header and header and cell templates made in code. OnLoaded takes the
 * view model from DataContext and subscribes to ModelLoadCompleted. That event then copies the
 * checking hours, fills the location and date texts, binds the table's DefaultView and raises
 * LoadCompleted. Picking a forecast or refreshing sets or clears the view model's required date
 * and analysis time, clears the display and asks the view model to reload. Export renders
 * TableView to a bitmap for the clipboard or for a JPG or PNG file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ChartViewer.Components.UIForms;
using ChartViewer.Model;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectCommonComponents.UIComponents;
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.Module.CompositeTableSys.Converter;
using Dalveno.EcoConnect.Module.CompositeTableSys.ViewModel;
using Dalveno.EcoConnect2.ECCommonServices.Logging;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Viewer
{
    public partial class ForecastCompositeTableList
    {
        
        CompositeTableViewModel _viewModel;
        /// <summary>
        /// The checking hours are whole hours of the day taken from the view model's default
        /// settings. Start and end decide which columns draw the window's edge lines, and the
        /// center hour gets a wider header.
        /// </summary>
        private int _checkingStartHour;
        private int _checkingEndHour;
        private int _checkingCenterHour;

        public event EventHandler LoadCompleted;
        public ForecastCompositeTableList()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Needs _viewModel set by OnLoaded first. The checking hours are copied before
        /// GenerateGridView because its templates read them while the columns are built.
        /// </summary>
        public void LoadModelCompleted(object sender, EventArgs e)
        {
            _checkingStartHour = _viewModel.DefaultSettings.CheckingStartTime;
            _checkingEndHour = _viewModel.DefaultSettings.CheckingEndTime;
            _checkingCenterHour = _viewModel.DefaultSettings.CheckingCenterHour;
            
            TxtLocation.Text = _viewModel.LocationName;
            TextDate.Text = _viewModel.SelectedTableModel.ValidityDate.ToString("dddd dd MMM yyyy");

            // The view is rebuilt on every load because the columns come from the selected table
            // model's headers.
            LsData.View = GenerateGridView();
            LsData.ItemsSource = _viewModel.SelectedTableModel.Data.DefaultView;

            LoadCompleted?.Invoke(this,EventArgs.Empty);
        }
        public void Clear()
        {
            TxtLocation.Text = "";
            TextDate.Text = "";
            LsData.View = null;
            LsData.ItemsSource = null;
        }
        private GridView GenerateGridView()
        {
            // Column 0 is the label column. Every later header must parse as a date-time, since
            // both template builders take its hour.
            var gridView = new GridView();
            var columnIndex = 0;
            foreach (var header in _viewModel.SelectedTableModel.ColumnHeaders)
            {
                gridView.Columns.Add(new GridViewColumn()
                {
                    HeaderTemplate = GetHeaderTemplate(header, columnIndex),
                    CellTemplate = GetTextBlockTemplate(header, columnIndex),
                });
                columnIndex++;
            }

            return gridView;
        }
        /// <summary>
        /// Returns a black-bordered TextBlock template showing the header text. Column 0 gets
        /// transparent text at width 170, so its header looks blank. Other columns are 50 wide, or
        /// 70 when the parsed hour equals the checking center hour: with a center hour of 12, a
        /// header at 12:00 gives 70 and one at 13:00 gives 50.
        /// </summary>
        private DataTemplate GetHeaderTemplate(string header, int index)
        {
            var template = new DataTemplate();
            var border = new FrameworkElementFactory(typeof(Border));
            var borderStyle = FindResource("OuterCellBorder") as Style;
            border.SetValue(Border.StyleProperty, borderStyle);
            border.SetValue(Border.BorderBrushProperty, new SolidColorBrush(Colors.Black));
            template.VisualTree = border;

            var textTemplate = new FrameworkElementFactory(typeof(TextBlock));
            var tbStyle = FindResource("HeaderElement") as Style;
            textTemplate.SetValue(TextBlock.TextProperty, header);
            if (index == 0)
            {
                textTemplate.SetValue(TextBlock.ForegroundProperty, new SolidColorBrush(Colors.Transparent));
                textTemplate.SetValue(TextBlock.WidthProperty, (double)170);
            }
            else
            {
                var time =  DateTime.Parse(header).TimeOfDay.Hours;
                var width = time == _checkingCenterHour ? 70 : (double)50;
                textTemplate.SetValue(TextBlock.WidthProperty, width);
                textTemplate.SetValue(TextBlock.MarginProperty, new Thickness(5, 3, 5, 3));
            }

            textTemplate.SetValue(TextBlock.StyleProperty, tbStyle);
            border.AppendChild(textTemplate);
            return template;
        }
        private DataTemplate GetTextBlockTemplate(string header, int index)
        {
            var displayTextConverter = new DisplayTextConverter();
            var riskToBackgroundConverter = new RiskIndexToBackgroundConverter();

            // Each cell is a Border holding a TextBlock. Its text and its background are both
            // bound to the row's column named by the header, through DisplayTextConverter and
            // RiskIndexToBackgroundConverter.
            var template = new DataTemplate {DataType = typeof(Border)};
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, new SolidColorBrush(Colors.Black));
            // Only the border thickness varies by column; it draws the checking window edges.
            var thickness = GetThickness(header, index);
            border.SetValue(Border.BorderThicknessProperty, thickness);

            var borderStyle = FindResource("OuterCellBorder") as Style;
            border.SetValue(Border.StyleProperty, borderStyle);

            var textTemplate = new FrameworkElementFactory(typeof(TextBlock));
            var tbStyle =  index == 0? FindResource("ProductElement") as Style : FindResource("CellElement") as Style;

            border.AppendChild(textTemplate);
            template.VisualTree = border;

            var binding = new Binding {Path = new PropertyPath(header), Converter = displayTextConverter};
            textTemplate.SetBinding(TextBlock.TextProperty, binding);

            var bgBinding = new Binding { Path = new PropertyPath(header), Converter = riskToBackgroundConverter};
            border.SetBinding(Border.BackgroundProperty,bgBinding);

            textTemplate.SetValue(TextBlock.StyleProperty, tbStyle);

            return template;
        }
        /// <summary>
        /// Gives a 1-unit left border to the start hour column and a 1-unit right border to the end
        /// hour column, and no border elsewhere. The label column keeps time 0, so it gets the left
        /// line when the start hour is 0. If start equals end, only the left line is drawn because
        /// the start test comes first.
        /// </summary>
        private Thickness GetThickness(string header, int index)
        {
            var time = 0;
            var thickness = new Thickness(0);
            if (index > 0)
            {
                time = DateTime.Parse(header).TimeOfDay.Hours;
            }

            if (time == _checkingStartHour)
            {
                thickness = new Thickness(1, 0, 0, 0);
            }
            else if (time == _checkingEndHour)
            {
                thickness = new Thickness(0, 0, 1, 0);
            }

            return thickness;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnLoaded();
        }

        /// <summary>
        /// The DataContext must be a CompositeTableViewModel, otherwise the cast throws. This must
        /// run before the model's load completes so that LoadModelCompleted gets the event and a
        /// set _viewModel.
        /// </summary>
        public void OnLoaded()
        {
            _viewModel = (CompositeTableViewModel) DataContext;
            _viewModel.ModelLoadCompleted -= LoadModelCompleted;
            _viewModel.ModelLoadCompleted += LoadModelCompleted;
        }

        /// <summary>
        /// Opens a modal ForecastSelector preset to the current forecast id, or 0 when there is
        /// none. Only OK with a chosen analysis time switches the forecast. Exceptions are written
        /// to the console and rethrown.
        /// </summary>
        private void OnChangeDate(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewModel = new ForecastSelectorViewModel
                {
                    SelectedProductId = _viewModel.GetForecastId().GetValueOrDefault()
                };
                var selector = new ForecastSelector(viewModel);
                var modal = new ModernDialog
                {
                    Title = "Select an alternative forecast",
                    Content = selector
                };
                modal.Buttons = new[] {modal.OkButton, modal.CancelButton};

                var result = modal.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    if (viewModel.SelectedAnalysisTime != null)
                    {
                        SelectSpecificForecast(viewModel.SelectedForecast);
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                throw;
            }
        }

        private void SelectSpecificForecast(ForecastDisplaySummary modelSelectedForecast)
        {
            // Pins the reload to the chosen forecast's data start time and analysis time.
            _viewModel.RequireDate = modelSelectedForecast.DataStartTime;
            _viewModel.SelectedAnalysisTime = modelSelectedForecast.AnalysisTime;

            Refresh();
        }
        private void OnRefreshToolButton(object sender, RoutedEventArgs e)
        {
            // Clears both pinned values so the reload is no longer tied to a forecast chosen
            // earlier.
            _viewModel.SelectedAnalysisTime = null;
            _viewModel.RequireDate = null;

            Refresh();
        }
        void Refresh()
        {
            // The display is cleared and the handler attached before Reload, so the finished load
            // fills the table again through LoadModelCompleted.
            Clear();
            OnLoaded();
           _viewModel.Reload();
        }
        
        private void OnDownload(object sender, RoutedEventArgs e)
        {
            // ExportOptions edits this ExportTaskModel. The export runs only when the dialog
            // returns true; a null result counts as cancel.
            var exportControl = new ExportOptions();
            var exportTask = new ExportTaskModel(false);
            exportControl.Model = exportTask;
            
            var modal = new ModernDialog
            {
                Title = "Export Table",
                Content = exportControl
            };
            modal.Buttons = new[] {modal.OkButton, modal.CancelButton};
            
            var confirmed = modal.ShowDialog();
            if (confirmed.GetValueOrDefault())
            {
                ExportImage(exportTask);
            }
        }
        private void ExportImage(ExportTaskModel exportTask)
        {
            var bitmap = GetChartBitmap();
            if (exportTask.ToClipboard)
            {
                Clipboard.SetImage(bitmap);
            }
            else
            {
                var filename = exportTask.DestFilename;
                BitmapEncoder encoder;
                // The type match is exact and case-sensitive, so only "jpg" or "png" writes a
                // file; any other value returns without saving.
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

                // The encoded bytes are loaded with System.Drawing and saved to the destination
                // path from there.
                var stream = new MemoryStream();
                encoder.Save(stream);
                stream.Position = 0;
                var image = System.Drawing.Image.FromStream(stream);
                image.Save(filename);
            }
        }
        /// <summary>
        /// Measures TableView without size limits and arranges it at its desired size, so the whole
        /// table is laid out, including parts scrolled out of view. RemoveChildHelper is called on
        /// Container before rendering. The finally block puts TableView back whenever Container is
        /// empty and restores its render transform. On any exception the error is logged and null
        /// is returned.
        /// </summary>
        private RenderTargetBitmap GetChartBitmap()
        {
            System.Windows.Media.Transform trans = TableView.RenderTransform;
            RenderTargetBitmap bmp = null;

            try
            {
                TableView.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                TableView.Arrange(new Rect(TableView.DesiredSize));

                RemoveChildHelper.RemoveChild(Container,TableView);

                // The pixel size is ActualWidth and ActualHeight truncated to int.
                bmp = new RenderTargetBitmap((int)TableView.ActualWidth, (int)TableView.ActualHeight, 0, 0, PixelFormats.Default);
                bmp.Render(TableView);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILoggingService>()?.LogException(ex, "Error printing chart.");
            }
            finally
            {
                if (Container.Content == null)
                {
                    Container.Content = TableView;
                }
                TableView.RenderTransform = trans;
                Container.InvalidateVisual();
            }

            return bmp;
        }
    }
}
