/*
 * Base of the models and view models that tell bindings when a property changes. It holds no
 * public property and its event is not serialised, so XmlSerializer and DataContract writers of
 * derived models see only their own members.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Dalveno.EcoConnect.EcoConnectFoundation.Notification
{
    [Serializable]
    [DataContract]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
