/*
 * Plays back the merged, time-ordered validity times of all attached viewers on one dispatcher
 * timer, so every viewer shows the same time together. Attaching or detaching a viewer
 * reference-counts its times in a shared sorted list and rescales the timing. Each tick advances
 * the shared current slot, pushes it to every viewer and waits for the scaled real gap to the
 * following slot. A non-null timer marks a playback session, whether running or paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace DALVENO.EcoConnect2.Module.Image.Model2
{
    public class ImageSynchroniser
    {
        private static ImageSynchroniser _instance;

        /// <summary>
        /// Created on first access and shared by every caller.
        /// </summary>
        public static ImageSynchroniser Instance
        {
            get { return _instance ?? (_instance = new ImageSynchroniser()); }
        }


        private readonly List<ISynchronaisableImageViewer> _attachedViewers = new List<ISynchronaisableImageViewer>();
        /// <summary>
        /// Union of all attached viewers' times, kept sorted ascending; Count records how many
        /// viewers hold each time.
        /// </summary>
        private List<TimeInstance> _linkedValidityTimes = new List<TimeInstance>();

        private DateTime _minDate = DateTime.Now;
        private DateTime _maxDate = DateTime.Now;

        private double _speed=50d;

        /// <summary>
        /// Seconds of real time span per second of the 700-second cycle, so 7000 s of data gives
        /// 10.
        /// </summary>
        private double _extentDiv =1d;
        /// <summary>
        /// Equal to _extentDiv times _speed; real gaps are divided by this to get timer
        /// milliseconds.
        /// </summary>
        private double _intervalDivider=1d;
        private IPlaybackTimer _aniTimer;
        private const double MaxCycleDurationSeconds = 700.0;
        private TimeInstance _currentSlot;

        public void AttachViewer(ISynchronaisableImageViewer viewer)
        {
            // A viewer attached twice is ignored, so its times are counted only once.
            if (!_attachedViewers.Contains(viewer))
            {
                _attachedViewers.Add(viewer);

                var validities = viewer.GetItemValidityTimes();
                foreach (var v in validities)
                {
                    var time = GetTimeInstanceForDate(v);
                    if (time != null)
                    {
                        time.Count += 1;
                    }
                    else
                    {
                        time = new TimeInstance {ValidityTime = v, Count = 1};
                        _linkedValidityTimes.Add(time);
                    }
                }

                RecalculateIntervals();

                // A viewer joining during a session is put straight into playback state.
                if (_aniTimer != null)
                {
                    viewer.PlaybackRunning();
                }
            }
        }

        public void DetachViewer(ISynchronaisableImageViewer viewer)
        {
            if (_attachedViewers.Contains(viewer))
            {
               _attachedViewers.Remove(viewer);
            }

            // Counts are decremented even when the viewer was not attached.
            var validities = viewer.GetItemValidityTimes();
            foreach (var v in validities)
            {
                var time = GetTimeInstanceForDate(v);
                if (time != null)
                {
                    time.Count -= 1;
                    if (time.Count <= 0)
                    {
                        //remove times which effectively are not needed anymore
                        if (time == _currentSlot)
                        {
                            // Moves to the following slot before removal, since NextSlot falls
                            // back to the first slot once the current one is gone.
                            _currentSlot = NextSlot();
                        }
                        _linkedValidityTimes.Remove(time);
                    }
                }
            }

            RecalculateIntervals();
        }

        public void StartAnimation()
        {
            if (_aniTimer != null)
            {
                return;
            }

            if (_linkedValidityTimes.Count == 0)
            {
                return;
            }
            
            // A kept slot from an earlier stop makes playback continue from there.
            if (_currentSlot == null)
            {
                 
                var currentValidityTime = _attachedViewers.FirstOrDefault()?.GetCurrentValidityTime();

                // If no slot matches the viewer's time, _currentSlot stays null and the first tick
                // shows the first slot.
                _currentSlot = currentValidityTime == null ? _linkedValidityTimes[0] : _linkedValidityTimes.FirstOrDefault(l=>l.ValidityTime== currentValidityTime);
            }

            _aniTimer = CreateTimer();
            _aniTimer.Interval = TimeSpan.FromMilliseconds(MillisToNextSlot());
            _aniTimer.Tick += TimerTicked;
            _aniTimer.Start();

            _attachedViewers.ForEach(v => v.PlaybackRunning());
            _attachedViewers.ForEach(v => v.SetSpeedBack(_speed));
        }

        private void TimerTicked(object sender, EventArgs args)
        {
            if (_aniTimer == null)
            {
                return;
            }

            // Stopped before the interval changes so the wait for the next tick starts from here.
            _aniTimer.Stop();

            _currentSlot = NextSlot();
            _attachedViewers.ForEach((p) => p.ShowItemByValidityTime(_currentSlot.ValidityTime));

            // Worked after advancing, so this is the gap from the slot just shown to the one after
            // it.
            _aniTimer.Interval = TimeSpan.FromMilliseconds(MillisToNextSlot());
            _aniTimer.Start();
        }

        public void PauseAnimation()
        {
            _attachedViewers.ForEach(v => v.PlaybackPause());
            if (_aniTimer != null)
            {
                // The timer keeps running with a one-day wait instead of stopping, so the session
                // stays open and StartAnimation still sees it as running.
                _aniTimer.Interval = TimeSpan.FromDays(1);
            }
        }

        public void ResumeAnimation()
        {
            _attachedViewers.ForEach(v => v.PlaybackResume());
            if (_aniTimer != null)
            {
                // Waits the full gap from the current slot, not the part left when paused.
                _aniTimer.Interval = TimeSpan.FromMilliseconds(MillisToNextSlot());
            }
        }

        public void StopAnimation()
        {
            _attachedViewers.ForEach(v => v.PlaybackDisSync());

            if (_aniTimer == null)
            {
                return;
            }

            // _currentSlot is kept, so a later StartAnimation continues from it.
            _aniTimer.Stop();
            _aniTimer.Tick -= TimerTicked;
            _aniTimer = null;
        }

        public void SetSpeed(double speed)
        {
            _speed = speed;
            _intervalDivider = _extentDiv * _speed;
            // A running timer keeps its current interval; the new speed applies from the next
            // tick.
            _attachedViewers.ForEach(v => v.SetSpeedBack(speed));
        }

        protected virtual IPlaybackTimer CreateTimer()
        {
            return new DispatcherPlaybackTimer();
        }

        protected TimeInstance NextSlot()
        {
            // A missing or removed current slot restarts from the first slot.
            if (_currentSlot == null || !_linkedValidityTimes.Contains(_currentSlot))
            {
                if (_linkedValidityTimes.Count > 0)
                {
                    return  _linkedValidityTimes[0];
                }
                return null;
            }
            if(_linkedValidityTimes.Count == 0)
            {
                return null;
            }

            var idx = _linkedValidityTimes.IndexOf(_currentSlot);
            // After the last slot it wraps to the first.
            if (idx == _linkedValidityTimes.Count - 1)
            {
                return _linkedValidityTimes[0];
            }
            return _linkedValidityTimes[idx + 1];
        }

        protected double MillisToNextSlot()
        {
            // Fallback wait: at speed 50 this is 2500 ms, used with no slots or when wrapping.
            var millis = 50.0 * _speed;


            var nextSlot = NextSlot();
            
            // A single validity time gives no extent to scale by, so the fallback is used.
            if (_currentSlot != null && nextSlot != null && _intervalDivider > 0)
            {

                // The wrap from last to first has a negative or zero gap, so the fallback is used.
                if (nextSlot.ValidityTime <= _currentSlot.ValidityTime)
                    return millis;

                var diff = nextSlot.ValidityTime.Subtract(_currentSlot.ValidityTime);
                // With a 7000 s span and speed 50 the divider is 500, so a one-hour gap waits 7200
                // ms; a whole cycle takes 700000/speed ms.
                millis = diff.TotalMilliseconds / _intervalDivider;
            }

            return millis;
        }

        protected TimeInstance GetTimeInstanceForDate(DateTime validityTime)
        {
            // Matches only the exact same time; returns null when none is held.
            var time = _linkedValidityTimes.FirstOrDefault(p => p.ValidityTime.Equals(validityTime));
        
            return time;
        }

        protected void RecalculateIntervals()
        {
            // With no times the previous span and divider are left as they were.
            if (!_linkedValidityTimes.Any())
            {
                return;
            }

            // The same TimeInstance objects are reordered, so _currentSlot still refers to a
            // listed item.
            _linkedValidityTimes = _linkedValidityTimes.OrderBy(p => p.ValidityTime).ToList();

            _minDate = _linkedValidityTimes.Min(p => p.ValidityTime);
            _maxDate = _linkedValidityTimes.Max(p => p.ValidityTime);

            var extent = _maxDate.Subtract(_minDate);
            var extentSeconds = extent.TotalSeconds;
            _extentDiv = extentSeconds / MaxCycleDurationSeconds;
            _intervalDivider = _extentDiv * _speed;
        }


       
    }

    
}
