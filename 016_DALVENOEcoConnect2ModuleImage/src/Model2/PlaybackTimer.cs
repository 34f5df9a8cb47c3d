/*
 * The synchroniser's playback clock: a DispatcherTimer in the program, so ticks arrive on the UI
 * thread; the interface lets the stepping run without one.
 */
using System;
using System.Windows.Threading;

namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public interface IPlaybackTimer
    {
        TimeSpan Interval { get; set; }
        event EventHandler Tick;
        void Start();
        void Stop();
    }

    public class DispatcherPlaybackTimer : DispatcherTimer, IPlaybackTimer
    {
    }
}
