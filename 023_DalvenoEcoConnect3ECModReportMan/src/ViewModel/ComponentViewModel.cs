/*
 * Wraps one WPF UserControl as a bindable View property; the constructor stores it and raises a
 * single change notification.
 */
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel;

public class ComponentViewModel : NotifyPropertyChanged
{
    public ComponentViewModel(UserControl view)
    {
        View = view;
        OnPropertyChanged("View");
    }

    public UserControl View
    {
        get;
        set;
    }
}
