/*
 * Base of the models and view models that tell bindings when a property changes. It holds no
 * public property and its event is not serialised, so XmlSerializer, DataContract and JSON writers
 * of derived models see only their own members. It is [Serializable] but not [DataContract]: the
 * DataContract serialisers accept [DataContract] subclasses over it, and Json.NET keeps writing
 * all public properties of unmarked subclasses.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dalveno.EcoConnect.EcoConnectFoundation.Notification
{
    [Serializable]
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
