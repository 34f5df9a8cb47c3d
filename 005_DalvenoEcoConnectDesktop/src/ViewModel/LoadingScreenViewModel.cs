/*
 * Supplies the loading screen with one bindable message that starts as a fixed loading text; later
 * assignments to Message raise a change notification so the screen updates.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnectDesktop.Services.UserPreferences;



namespace Dalveno.EcoConnectDesktop.ViewModel
{
    public class LoadingScreenViewModel : NotifyPropertyChanged
    {

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }


        public LoadingScreenViewModel()
        {
            // Set on the field, without notification, since nothing is bound during construction.
            _message = "Loading...";
        }

    }

}
