/*
 * Holds the login form fields and a success flag with change notifications, plus a LoginComplete
 * event raised through InvokeLoginComplete. Cleanup blanks the fields and detaches every
 * LoginComplete handler, so a reused instance keeps no earlier state or subscribers.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using System;

namespace Dalveno.EcoConnectDesktop.ViewModel
{
    public class LoginViewModel : NotifyPropertyChanged
    {

        #region Private fields

        private string _username;
        private string _password;
        private string _serverUri;
        private bool _success;

        #endregion Private fields

        #region Public methods

        public void Cleanup()
        {
            // Fields are set directly, so bound views get no change notification from Cleanup.
            _username = "";
            _password = "";
            _serverUri = "";
            _success = false;
            ClearLoginCompleteHandlers();
        }

        #endregion Public methods

        #region Public properties

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public string ServerUri
        {
            get { return _serverUri; }
            set
            {
                _serverUri = value;
                OnPropertyChanged("ServerUri");
            }
        }

        public bool Success
        {
            get { return _success; }
            set
            {
                _success = value;
                OnPropertyChanged("Success");
            }
        }

        #endregion Public properties

        #region Events and invokations

        public event EventHandler LoginComplete;
        public void ClearLoginCompleteHandlers()
        {
            // Calling GetInvocationList on a null delegate would throw, hence the early return.
            if (LoginComplete == null)
                return;

            // GetInvocationList returns a copy, so removing handlers while looping over it is
            // allowed.
            foreach (EventHandler handler in LoginComplete.GetInvocationList())
            {
                LoginComplete -= handler;
            }
        }

        public void InvokeLoginComplete()
        {
            // Does nothing when no handler is attached.
            LoginComplete?.Invoke(this, EventArgs.Empty);
        }

        #endregion Events and invokations
    }
}
