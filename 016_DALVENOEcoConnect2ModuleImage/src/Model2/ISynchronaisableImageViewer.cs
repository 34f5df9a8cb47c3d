/*
 * Declares how a viewer lists its items' validity times, shows the item for a chosen time and lets
 * its playback state and speed be controlled.
 */
using System;
using System.Collections.Generic;

namespace DALVENO.EcoConnect2.Module.Image.Model2;

public interface ISynchronaisableImageViewer
{
    List<DateTime> GetItemValidityTimes();
    void ShowItemByValidityTime(DateTime ValidityTime);
    void SetPlaybackSpeed(long speed);
    void PlaybackDisSync();
    void PlaybackPause();
    void PlaybackResume();
    void PlaybackRunning();
    DateTime GetCurrentValidityTime();

    void SetSpeedBack(double speed);
}
