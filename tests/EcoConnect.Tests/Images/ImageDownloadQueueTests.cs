/*
 * Checks that ObservationImageProductModel asks its data provider for series images one at a time,
 * earliest validity time first. Skipping an image must move the queue on to the next one. The
 * recording provider only notes each requested image id, so the test drives the queue forward with
 * SkipImage calls.
 */
using DALVENO.EcoConnect2.Module.Image.Model2;
using Xunit;

namespace EcoConnect.Tests.Images;

public class ImageDownloadQueueTests
{
    [Fact]
    public void StartImageConnection_RequestsOneImageAtATime_EarliestFirst_AndAFailedOneDoesNotStopTheRest()
    {
        var provider = new RecordingProvider();
        var t0 = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var model = new ObservationImageProductModel { DataProvider = provider };
        // The images are added out of time order (42 at 30 minutes, 41 at 0, 43 at one hour), so a
        // first request for 41 shows the queue orders by validity time, not by insertion.
        model.SeriesImages.Add(new ImageItemModel(t0.AddMinutes(30)) { ImageId = 42 });
        model.SeriesImages.Add(new ImageItemModel(t0) { ImageId = 41 });
        model.SeriesImages.Add(new ImageItemModel(t0.AddHours(1)) { ImageId = 43 });

        model.StartImageConnection();
        Assert.Equal(new long[] { 41 }, provider.Requested);

        // Each SkipImage stands for a failed download and brings the next request, and image 41 is
        // left with IsLoading false.
        model.SkipImage(41);
        model.SkipImage(42);

        Assert.Equal(new long[] { 41, 42, 43 }, provider.Requested);
        Assert.False(model.SeriesImages.Single(i => i.ImageId == 41).IsLoading);
    }

    private class RecordingProvider : IImageProductDataProvider
    {
        public List<long> Requested { get; } = new();
        public void SetModel(ImageProductModel model) { }
        public void RetrieveProductOutlineAsync(DateTime dataStart, DateTime dataEnd) { }
        public void RetrieveNextImageAsync(long imageId) => Requested.Add(imageId);
    }
}
