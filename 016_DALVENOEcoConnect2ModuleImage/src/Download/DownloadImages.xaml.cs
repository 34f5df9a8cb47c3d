/*
 * Exports a product's image series to one PDF file or to PNG files in a folder, or copies the
 * selected image to the clipboard, doing the file work off the UI thread. BeginExport hands an
 * ExportHelper to the thread pool. Each worker step posts an ExportStepResult back through the
 * Dispatcher to StartExportCompletedCallback, which either ends the session or queues the next
 * step. The dialog and the worker share the helper field, whose IsComplete, ProgressValue and
 * LastPageDesc carry state between steps. The cancel flag is read only between steps, on the UI
 * thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using DALVENO.EcoConnect2.Module.Image.Model2;
using Forms = System.Windows.Forms;

namespace DALVENO.EcoConnect2.Module.Image.Download
{
    /// <summary>
    /// Interaction logic for DownloadImages.xaml
    /// </summary>
    public partial class DownloadImages
    {
        /// <summary>
        /// Must be set before any export button is used, because every export path reads its
        /// CurrentImageSeries.
        /// </summary>
        public ImageProductModel Model { get; set; }
        public DownloadImages()
        {
            this.InitializeComponent();
            // The output folder defaults to the user's Pictures folder, and OnChooseFolder can
            // replace it.
            string mypics = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            this.OutputPathTB.Text = mypics;
        }

        private void OnChooseFolder(object sender, RoutedEventArgs e)
        {
            using (Forms.FolderBrowserDialog fsd = new Forms.FolderBrowserDialog())
            {
                fsd.Description = "Choose output folder";
                // The browser opens at the current text so the user can adjust the existing
                // choice; cancelling leaves the text unchanged.
                fsd.SelectedPath = OutputPathTB.Text;
                fsd.ShowNewFolderButton = true;
                if (fsd.ShowDialog() == Forms.DialogResult.OK)
                {
                    this.OutputPathTB.Text = fsd.SelectedPath;
                }
            }
        }

        public string GetPDFFileName()
        {
            SaveFileDialog sd = new SaveFileDialog();
            // The save dialog starts in the chosen output folder, but the user may save anywhere;
            // a null return means the dialog was cancelled, and OnExportPDF then stops.
            sd.InitialDirectory = this.SelectedDirectory;
            sd.FileName = "ImageExport";
            sd.DefaultExt = ".pdf";
            sd.Filter = "PDF Document (.pdf)|*.pdf";
            if (sd.ShowDialog() == true)
                return sd.FileName;
            return null;
        }

        /// <summary>
        /// Adds a trailing backslash because PNGExportHelper builds file names by joining them
        /// straight onto this path: "C:\Out" becomes "C:\Out\", so files land inside the folder
        /// rather than beside it with names like "C:\OutProduct_...". A path that already ends in a
        /// backslash is returned unchanged.
        /// </summary>
        private string SelectedDirectory
        {
            get
            {
                string path = this.OutputPathTB.Text;
                if (!path.EndsWith("\\"))
                    path = path + "\\";
                return path;
            }
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
        }

        private void OnExportClipboard(object sender, RoutedEventArgs e)
        {
            // Acts only in single-image mode, which matches the radio handlers: they enable the
            // clipboard button only in that mode.
            if (this.SelectedFileRB.IsChecked.GetValueOrDefault(false) == true)
            {
                this.ProgressSubGrid.Visibility = Visibility.Visible;
                String s = "Download completed.";
                try
                {
                    // With nothing selected, itemModel is null and the next line throws. That
                    // case, like missing data, lands in the catch and is shown as an "Error:"
                    // message instead of escaping the handler.
                    var itemModel = this.Model.CurrentImageSeries.FirstOrDefault(p => p.IsSelected);
                    byte[] imageData = itemModel.ImageData;
                    if (imageData == null)
                        throw new InvalidOperationException("The image data is not available yet.");
                    // The bitmap is built from the raw bytes held in the model, so a clipboard
                    // export writes no file.
                    MemoryStream stream = new MemoryStream(imageData);
                    BitmapImage biSrc = new BitmapImage();
                    biSrc.BeginInit();
                    biSrc.StreamSource = stream;
                    biSrc.EndInit();
                    Clipboard.SetImage(biSrc);
                }
                catch (Exception x)
                {
                    s = "Error: " + x.Message;
                }
                this.ProgressSubGrid.Visibility = Visibility.Hidden;
                ModernDialog.ShowMessage(s, "Download images", MessageBoxButton.OK);
            }
        }

        private void OnExportPDF(object sender, RoutedEventArgs e)
        {
            string filename = GetPDFFileName();
            if (filename == null)
            {
                return;
            }
            // Each export gets a new helper, so step state such as IsComplete and the image index
            // never carries over from an earlier run.
            this.helper = new PDFExportHelper();
            this.helper.Model = this.Model;
            this.helper.Filename = filename;
            this.BeginExport();
        }

        private void OnExportPNG(object sender, RoutedEventArgs e)
        {
            // ensure directory exists
            try
            {
                // The folder must exist before the first step, because PNGExportHelper writes each
                // file straight into it. If it cannot be created, the error is shown and no export
                // starts.
                if (!Directory.Exists(this.SelectedDirectory))
                {
                    Directory.CreateDirectory(this.SelectedDirectory);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot access or create the directory specified.\n" + ex.Message, "Error");
                return;
            }

            this.helper = new PNGExportHelper();
            this.helper.Model = this.Model;
            // For PNG, Filename holds the folder path with its trailing backslash rather than a
            // file name; each image's name is appended to it.
            this.helper.Filename = this.SelectedDirectory;
            this.BeginExport();
        }

        /// <summary>
        /// Shared by the UI thread and the pool thread running the current step, and replaced each
        /// time an export starts.
        /// </summary>
        ExportHelper helper;
        /// <summary>
        /// Set by the cancel button and checked only in StartExportCompletedCallback, so a step
        /// that is already running finishes before the cancel takes effect.
        /// </summary>
        bool _hasCancelled = false;
        /// <summary>
        /// The failing step's message, which ConcludeExportSession shows when the export ended
        /// neither complete nor cancelled.
        /// </summary>
        string _lastExportMessage = null;

        private void OnCancelDownload(object sender, RoutedEventArgs e)
        {
            _hasCancelled = true;
        }

        private void BeginExport()
        {
            // Both fields are reset so a cancel or an error left from an earlier run cannot end
            // this one.
            this._hasCancelled = false;
            this._lastExportMessage = null;

            // The radio button is read once here; changing it during an export does not affect the
            // helper.
            if (this.SelectedFileRB.IsChecked.GetValueOrDefault(false))
                this.helper.DownloadMode = ExportHelper.Mode.CurrentImage;
            else
                this.helper.DownloadMode = ExportHelper.Mode.AllImages;
            
            // Only the first step goes through ThreadedStartExport; the completion callback queues
            // every later step through ThreadedStepExport.
            if (!ThreadPool.QueueUserWorkItem(new WaitCallback(this.ThreadedStartExport), this.helper))
            {
                throw new Exception("Error creating load task.");
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. BeginStep sets up the document and, in all-images mode,
        /// adds the first image; in current-image mode it also writes the output.
        /// </summary>
        protected void ThreadedStartExport(Object reqWrapper)
        {
            ExportStepResult response = new ExportStepResult();

            ExportHelper processor = reqWrapper as ExportHelper;
            if (processor == null)
            {
                response.Succeeded = false;
                response.Message = "File creation failed.";
                // Even this type-check failure must post a result, otherwise the UI loop never
                // reaches ConcludeExportSession.
                base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                     new System.Threading.ThreadStart(() => this.StartExportCompletedCallback(response)));
                return;
            }

            try
            {
                processor.BeginStep();

                response.Succeeded = true;
                response.Message = "Written " + processor.LastPageDesc;
                response.Helper = processor;
            }
            catch (Exception x)
            {
                String emsg = x.Message;
                response.Succeeded = false;
                response.Message = emsg;
            }
            finally
            {
                // Posting from finally gives exactly one callback per step, on success or failure,
                // and that callback is what either continues or ends the loop.
                base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                     new System.Threading.ThreadStart(() => this.StartExportCompletedCallback(response)));
            }
        }
        /// <summary>
        /// Runs on the UI thread after every step. Cancellation and failure are checked before
        /// IsComplete, so a cancelled run reports cancellation even if its last step finished.
        /// Otherwise the method updates progress and queues one more step, so each image takes one
        /// round trip.
        /// </summary>
        private void StartExportCompletedCallback(ExportStepResult exportResponse)
        {
            if ((this._hasCancelled == true) || (exportResponse == null) || (exportResponse.Succeeded == false))
            {
                this._lastExportMessage = exportResponse != null ? exportResponse.Message : null;
                ConcludeExportSession();
                return;
            }

            if (this.helper.IsComplete)
            {
                ConcludeExportSession();
                return;
            }

            this.UpdateProgress();

            // The next step is queued only after the previous step has posted its result, so the
            // steps of one export never overlap.
            if (!ThreadPool.QueueUserWorkItem(new WaitCallback(this.ThreadedStepExport), this.helper))
            {
                throw new Exception("Error creating load task.");
            }
        }

        /// <summary>
        /// IncrementStep may sleep and return without advancing while the current image is still
        /// loading. The callback then queues the same index again, so the loop keeps polling until
        /// the data arrives.
        /// </summary>
        protected void ThreadedStepExport(Object reqWrapper)
        {
            ExportStepResult response = new ExportStepResult();

            ExportHelper processor = reqWrapper as ExportHelper;
            if (processor == null)
            {
                response.Succeeded = false;
                response.Message = "Document creation failed.";
                base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                     new System.Threading.ThreadStart(() => this.StartExportCompletedCallback(response)));
                return;
            }

            try
            {
                processor.IncrementStep();
                response.Succeeded = true;
                response.Message = "Written " + processor.LastPageDesc;
                response.Helper = processor;
            }
            catch (Exception x)
            {
                String emsg = x.Message;
                response.Succeeded = false;
                response.Message = emsg;
            }
            finally
            {
                base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                               new System.Threading.ThreadStart(() => this.StartExportCompletedCallback(response)));
            }
        }

        private void UpdateProgress()
        {
            // ProgressValue is set before the index advances. With 4 images the bar shows 0, 25
            // and 50; the step that adds the fourth image sets 75 but also completes, so the
            // callback ends the session without updating the bar.
            this.ProgressBar.Value = this.helper.ProgressValue;
            this.CurrentFileLabel.Text = "Added " + this.helper.LastPageDesc;
        }

        public void ConcludeExportSession()
        {
            // Cancellation takes priority in the message. Next, any run that did not complete is
            // reported as an error with the last step's message; otherwise the run is reported as
            // completed.
            bool wasComplete = this.helper.IsComplete;
            bool hasCancelled = this._hasCancelled;

            string message = "Download completed.";
            if (hasCancelled)
                message = "Download cancelled.";
            else if (!wasComplete)
                message = "Error: " + this._lastExportMessage;

            this.ProgressSubGrid.Visibility = Visibility.Hidden;
            ModernDialog.ShowMessage(message, "Download images", MessageBoxButton.OK);

            // For PNG exports Filename is the output folder, so the shell opens the folder rather
            // than a file.
            if (this.helper.IsComplete)
            {
                // open the document now and dispose it
                try
                {
                    Process.Start(new ProcessStartInfo(this.helper.Filename) { UseShellExecute = true });
                }
                catch (Exception x) { }
            }
        }
      
        private void OnSingleFileRBClick(object sender, RoutedEventArgs e)
        {
            // Both radio handlers apply the same rule, so the clipboard button is enabled exactly
            // when single-image mode is selected, whichever button was clicked.
            if (SelectedFileRB.IsChecked.GetValueOrDefault(false))
                ExportClipboardBtn.IsEnabled = true;
            else
                ExportClipboardBtn.IsEnabled = false;
        }

        private void OnAllFilesRBClick(object sender, RoutedEventArgs e)
        {
            if (SelectedFileRB.IsChecked.GetValueOrDefault(false))
                ExportClipboardBtn.IsEnabled = true;
            else
                ExportClipboardBtn.IsEnabled = false;
        }
    }

    /// <summary>
    /// The result of one worker step, passed to the UI thread. Helper is filled only on success,
    /// and Message holds either the last page description or the exception text.
    /// </summary>
    public class ExportStepResult
    {
        public ExportHelper Helper { get; set; }
        public bool Succeeded { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Base class which supports iterative write steps.
    /// </summary>
    public abstract class ExportHelper
    {
        #region Abstract methods - to be implemented in derived classses
        /// <summary>
        /// Derived classes implement these in call order: InitaliseDocument at the start,
        /// AddImagePage once for each exported image, and WriteDocument after the last one.
        /// </summary>
        protected abstract void InitaliseDocument();
        protected abstract void AddImagePage(ImageItemModel itemModel, string epid);
        protected abstract void WriteDocument();
        #endregion

        public string Filename { get; set; }
        public ImageProductModel Model { get; set; }
        public enum Mode
        {
            AllImages,
            CurrentImage
        }
        public Mode DownloadMode { get; set; }

        /// <summary>
        /// Set by AddImagePage in the derived classes; it feeds the progress label and the step
        /// result message.
        /// </summary>
        public string LastPageDesc { get; set; }
        public bool IsComplete { get; set; }
        public double ProgressValue { get; set; }

        /// <summary>
        /// Must be called first, once per export, because it resets the index to 0. Current-image
        /// mode finishes in this one call. If nothing is selected, no page is added but
        /// WriteDocument still runs. All-images mode handles only the first image here and leaves
        /// the rest to IncrementStep.
        /// </summary>
        public void BeginStep()
        {
            this.InitaliseDocument();
            this._nextImageIndex = 0;

            if (this.DownloadMode == Mode.CurrentImage)
            {
                var itemModel = this.Model.CurrentImageSeries.FirstOrDefault(p => p.IsSelected);
                if (itemModel != null)
                    this.AddImagePage(itemModel, this.Model.ExternalProductId);
                this.WriteDocument();
                this.IsComplete = true;
            }
            else
            {
                IncrementStep();
            }
        }

        /// <summary>
        /// Stays -1 until BeginStep resets it to 0, and IncrementStep depends on that reset.
        /// </summary>
        protected int _nextImageIndex = -1;

        public void IncrementStep()
        {
            // An empty or used-up series is marked complete without calling WriteDocument; the
            // normal completion path is the check after the last image is added.
            if (this._nextImageIndex >= this.Model.CurrentImageSeries.Count)
            {                
                this.IsComplete = true;
                return;
            }

            this.IsComplete = false;

            var itemModel = this.Model.CurrentImageSeries[this._nextImageIndex];
            // An image that is still loading is not skipped. The step sleeps 250 ms and returns
            // with the index unchanged, so the next step retries the same image.
            if (itemModel.IsLoading)
            {
                Thread.Sleep(250);
                return;
            }

            this.AddImagePage(itemModel, this.Model.ExternalProductId);

            // Uses the index before it is incremented: with 4 images the value goes 0, 25, 50, 75
            // and never reaches 100 here.
            double progress = ((double)this._nextImageIndex / (double)this.Model.CurrentImageSeries.Count) * 100;
            this.ProgressValue = progress;

            this._nextImageIndex += 1;
            if (this._nextImageIndex >= this.Model.CurrentImageSeries.Count)
            {
                this.WriteDocument();
                this.IsComplete = true;
            }
        }

    }
}
