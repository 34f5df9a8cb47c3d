/*
 * Tests ImageSynchroniser's synced playback using a timer that is advanced by hand and viewers
 * that record every validity time they are told to show. CreateTimer is overridden so that each
 * RaiseTick call stands for one tick. Interval is read after each tick to see the wait the
 * synchroniser chose for the next step.
 */
using DALVENO.EcoConnect2.Module.Image.Model2;
using Xunit;

namespace EcoConnect.Tests.Images;

public class ImageSynchroniserTests
{
    private static readonly DateTime T0 = new(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    [Fact]
    public void SyncedPlayback_StepsEveryViewerThroughTheUnionOfTheirTimes()
    {
        var synchroniser = new HandTickedSynchroniser();
        var first = new Viewer(T0, T0.AddHours(2));
        var second = new Viewer(T0.AddHours(1), T0.AddHours(2));
        synchroniser.AttachViewer(first);
        synchroniser.AttachViewer(second);

        synchroniser.StartAnimation();
        var intervals = new List<double> { synchroniser.Timer.Interval.TotalMilliseconds };
        for (var i = 0; i < 3; i++)
        {
            synchroniser.Timer.RaiseTick();
            intervals.Add(synchroniser.Timer.Interval.TotalMilliseconds);
        }

        // The union of the viewers' times is T0, T0+1h and T0+2h, so three ticks show the two
        // later times and then wrap to T0. The first viewer is also sent T0+1h, which is not one
        // of its own times.
        var expected = new[] { T0.AddHours(1), T0.AddHours(2), T0 };
        Assert.Equal(expected, first.Shown);
        Assert.Equal(expected, second.Shown);
        // a 2 h span plays in 700 s / speed 50 = 14 s: 7 s per hour; the wrap waits 50 x speed ms
        Assert.Equal(new[] { 7000d, 7000d, 2500d, 7000d }, intervals.Select(i => Math.Round(i)));
    }

    [Fact]
    public void SyncedPlayback_OfASingleValidityTime_WaitsTheFallbackGap()
    {
        var synchroniser = new HandTickedSynchroniser();
        // With a single time there is no span to share out, so after the tick the wait is the same
        // 2500 ms seen at the wrap in the test above.
        var viewer = new Viewer(T0);
        synchroniser.AttachViewer(viewer);

        synchroniser.StartAnimation();
        synchroniser.Timer.RaiseTick();

        Assert.Equal(new[] { T0 }, viewer.Shown);
        Assert.Equal(2500d, synchroniser.Timer.Interval.TotalMilliseconds);
    }

    private class HandTickedSynchroniser : ImageSynchroniser
    {
        public HandTimer Timer { get; } = new();

        protected override IPlaybackTimer CreateTimer() => Timer;
    }

    private class HandTimer : IPlaybackTimer
    {
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;
        public void Start() { }
        public void Stop() { }
        public void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
    }

    private class Viewer : ISynchronaisableImageViewer
    {
        private readonly List<DateTime> _times;

        public Viewer(params DateTime[] times) => _times = times.ToList();

        public List<DateTime> Shown { get; } = new();

        public List<DateTime> GetItemValidityTimes() => _times;
        public void ShowItemByValidityTime(DateTime validityTime) => Shown.Add(validityTime);
        /// <summary>
        /// Each viewer reports its first listed time as current and ignores every playback command
        /// except showing a time.
        /// </summary>
        public DateTime GetCurrentValidityTime() => _times[0];
        public void SetPlaybackSpeed(long speed) { }
        public void PlaybackDisSync() { }
        public void PlaybackPause() { }
        public void PlaybackResume() { }
        public void PlaybackRunning() { }
        public void SetSpeedBack(double speed) { }
    }
}
