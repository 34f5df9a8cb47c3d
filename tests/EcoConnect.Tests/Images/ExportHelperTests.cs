/*
 * Runs ExportHelper's page stepping in AllImages mode through a subclass that records each page's
 * image id and counts the write calls. The series has two images, and the second is still loading
 * when stepping starts. Stepping must page the first image, wait for the second, page it once
 * loading clears, and then write the document once and mark the export complete.
 */
using DALVENO.EcoConnect2.Module.Image.Download;
using DALVENO.EcoConnect2.Module.Image.Model2;
using Xunit;

namespace EcoConnect.Tests.Images;

// PDFExportHelper and PNGExportHelper describe each page with ImageItemModel.FormattedValidityDateTime,
// a WPF value converter, so the stepping they rest on is run here with a recording page writer.
public class ExportHelperTests
{
    [Fact]
    public void AllImages_AddsOnePagePerImageInSeriesOrder_WaitingForOneStillLoading_ThenWritesOnce()
    {
        var t0 = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var model = new ObservationImageProductModel { ExternalProductId = "EP1" };
        model.CurrentImageSeries.Add(new ImageItemModel(t0) { ImageId = 1 });
        model.CurrentImageSeries.Add(new ImageItemModel(t0.AddHours(1)) { ImageId = 2, IsLoading = true });
        var export = new RecordingExport { Model = model, DownloadMode = ExportHelper.Mode.AllImages };

        // BeginStep starts the run, and the first IncrementStep pages image 1 but stops on image 2
        // because its IsLoading is still true.
        export.BeginStep();
        export.IncrementStep();
        Assert.Equal(new long[] { 1 }, export.Pages);

        model.CurrentImageSeries[1].IsLoading = false;
        export.IncrementStep();

        Assert.Equal(new long[] { 1, 2 }, export.Pages);
        Assert.Equal(1, export.Writes);
        Assert.True(export.IsComplete);
    }

    private class RecordingExport : ExportHelper
    {
        public List<long> Pages { get; } = new();
        public int Writes { get; private set; }
        /// <summary>
        /// The overrides turn the document steps into recording: InitaliseDocument does nothing,
        /// each page adds its image id to Pages, and each write bumps Writes.
        /// </summary>
        protected override void InitaliseDocument() { }
        protected override void AddImagePage(ImageItemModel itemModel, string epid) => Pages.Add(itemModel.ImageId);
        protected override void WriteDocument() => Writes++;
    }
}
