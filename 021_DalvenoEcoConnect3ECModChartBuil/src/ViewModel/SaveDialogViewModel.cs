using System;
using System.Collections.Generic;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using GalaSoft.MvvmLight.Ioc;

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class SaveDialogViewModel : NotifyPropertyChanged
    {
        private string _name = null;
        private readonly List<String> _templateDescription;
        private readonly string _notifyMessage;
        private readonly string _saveObjectName;
        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="templateDesciptions">
        ///     List of strings containing descriptions of all current templates.
        ///     Used to determine if user is attempting
        ///     to create a new template with the same name as an existing one.
        ///     If this arg is absent, the request is taken as a request to save a Chart.
        /// </param>
        public SaveDialogViewModel(List<String> templateDesciptions=null)
        {
            _templateDescription = templateDesciptions;
            _notifyMessage = _templateDescription != null ? "Visual-Template" : "MyEcoConnect";
            _saveObjectName = _templateDescription != null ? "template" : "chart";
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
                DoesNameAlreadyExist();
            }
        }

        private bool _nameAlreadyExists = false;

        public bool NameAlreadyExists
        {
            get { return _nameAlreadyExists; }
            set
            {
                _nameAlreadyExists = value;
                OnPropertyChanged("NameAlreadyExists");
            }
        }

        private bool _enableOkButton = false;

        public bool EnableOkButton
        {
            get { return _enableOkButton; }
            set
            {
                // The OkButton enabled property is determined by a datatrigger in the dialog, however
                // we need to set a message accordingly, so we need to track this property
                _enableOkButton = value;
                OnPropertyChanged("EnableOkButton");
            }
        }

        public String AlreadyExistsMessage
        {
            get
            {
                return $"The current {_saveObjectName} already exists in {_notifyMessage}.";
            }
        }

        public String DoesNotExistMessage
        {
            get
            {
                return $"The current {_saveObjectName} does not exist in {_notifyMessage}.";

            }
        }

        public String OverwriteMessage
        {
            get
            {
                return $"Click ok to overwrite existing {_notifyMessage} {_saveObjectName} with your current one.";
            }
        }

        public String SaveMessageWithoutOverwrite
        {
            get
            {
                return "Click ok to save this " +_saveObjectName + " to the new name above.";
            }
        }

        protected bool DoesNameAlreadyExist()
        {
            var result = false;
            if (String.IsNullOrEmpty(Name))
            {
                NameAlreadyExists = false;
                EnableOkButton = false;
                return false;
            }

            if (_templateDescription == null)
            {
                // Name only exists in my ec - check service
                var myec = SimpleIoc.Default.GetInstance<IMyEcService>();
                if (myec != null)
                {
                    result = myec.NameExists(Name);
                }
            }
            else
            {
                result = _templateDescription.Contains(Name);
            }

            

            NameAlreadyExists = result;
            EnableOkButton = true;
            return result;
        }
    }
}
