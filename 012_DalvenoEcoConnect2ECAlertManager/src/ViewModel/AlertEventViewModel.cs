/*
 * Holds display and interaction state for one alert event, with both interaction flags starting
 * true. Each setter stores the value and then calls the inherited OnPropertyChanged with the
 * property's name.
 */
using System;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

#nullable enable
namespace Dalveno.EcoConnect2.ECAlertManager.ViewModel;

public class AlertEventViewModel : NotifyPropertyChanged
{
    private bool _enableInteraction = true;
    public bool EnableInteraction
    {
        get { return _enableInteraction; }
        // OnPropertyChanged is called on every assignment, with no check that the new value
        // differs from the old one.
        set { _enableInteraction = value; OnPropertyChanged(nameof(EnableInteraction)); }
    }

    private bool _allowAcknowledge = true;
    public bool AllowAcknowledge
    {
        get { return _allowAcknowledge; }
        set { _allowAcknowledge = value; OnPropertyChanged(nameof(AllowAcknowledge)); }
    }

    private DateTime _detectionDateUtc;
    public DateTime DetectionDateUtc
    {
        get { return _detectionDateUtc; }
        set { _detectionDateUtc = value; OnPropertyChanged(nameof(DetectionDateUtc)); }
    }

    private string? _longMessage;
    public string? LongMessage
    {
        get { return _longMessage; }
        set { _longMessage = value; OnPropertyChanged(nameof(LongMessage)); }
    }
}
