/*
 * Holds a nullable date-time picked by the user, checks it, and publishes IsValid and
 * ValidationMessage through property-change notifications. Every successful change of the date or
 * time goes through Revalidate. Revalidate fails a null value, and it fails a value outside
 * MinDateTime to MaxDateTime only while EnableRangeLimits is on. A time typed as "HH:mm" can
 * arrive through SelectedTimeString or RevalidateTime, which parse it the same way. A bad string
 * marks the model invalid but leaves the stored date-time unchanged. Changing the limits or the
 * flag does not re-run the check; the next change of the value does.
 */
using System;
using System.ComponentModel;
using Dalveno.EcoConnect.EcoConnectFoundation;

namespace Dalveno.EcoConnect2.CatalogueService.ViewModel
{
    public class DateTimeSelectorModel : INotifyPropertyChanged
    {
        #region Implementation

        private DateTime? _selectedDateTime;
        /// <summary>
        /// The default lower limit is 01:00 local time on 1 January 1970.
        /// </summary>
        private DateTime _minDateTime = new DateTime(1970, 1, 1, 01, 00, 00, 00, DateTimeKind.Local);
        /// <summary>
        /// The upper limit is one year after the moment the model is built, and it stays fixed
        /// unless MaxDateTime is set.
        /// </summary>
        private DateTime _maxDateTime = DateTime.Now.AddYears(1);
        private bool _enableRangeLimits;
        private bool _isValid;
        private string _errorMessage = "";


        public DateTime? SelectedDateTime
        {
            get => _selectedDateTime;
            set
            {
                _selectedDateTime = value;
                Revalidate();
                InvokePropertyChanged("SelectedDateTime");
            }
        }

        public string SelectedTimeString
        {
            // With no date set, the getter shows "00:00" and the setter ignores input, so a typed
            // time is dropped until a date exists.
            get => _selectedDateTime?.ToString("HH:mm") ?? "00:00";
            set
            {
                if (_selectedDateTime != null)
                {
                    var h = 0;
                    var m = 0;
                    try
                    {
                        var s = value;
                        // Exactly five characters are required, and only positions 0-1 and 3-4 are
                        // parsed, so the separator is not checked. For example, "24:00" fails the
                        // hour range and "9:30" fails the length check.
                        if (value.Length != 5) throw new Exception("Wrong length");
                        var sh = int.TryParse(s.Substring(0, 2), out h);
                        var sm = int.TryParse(s.Substring(3, 2), out m);
                        if (!sh || !sm) throw new Exception("Parse failed");
                        if (h < 0 || h > 23) throw new Exception("Parse failed -hour range");
                        if (m < 0 || m > 59) throw new Exception("Parse failed -min range");
                    }
                    catch (Exception)
                    {
                        _isValid = false;
                        _errorMessage = "Time is invalid.";
                        InvokePropertyChanged("IsValid");
                        InvokePropertyChanged("ValidationMessage");
                        return;
                    }

                    // The stored value is rebuilt with the parsed hour and minute only after
                    // parsing succeeds. It is then checked again against the range.
                    _selectedDateTime = _selectedDateTime.Value.ChangeTime(h, m, 0, 0);
                    Revalidate();
                    InvokePropertyChanged("SelectedDateTime");
                    InvokePropertyChanged("SelectedTimeString");
                }
            }
        }

        /// <summary>
        /// Does the same parse and update as the SelectedTimeString setter, for callers that hold a
        /// raw string rather than a binding.
        /// </summary>
        public void RevalidateTime(string time)
        {
            if (_selectedDateTime != null)
            {
                var h = 0;
                var m = 0;
                try
                {
                    var s = time;
                    if (time.Length != 5) throw new Exception("Wrong length");
                    var sh = int.TryParse(s.Substring(0, 2), out h);
                    var sm = int.TryParse(s.Substring(3, 2), out m);
                    if (!sh || !sm) throw new Exception("Parse failed");
                    if (h < 0 || h > 23) throw new Exception("Parse failed -hour range");
                    if (m < 0 || m > 59) throw new Exception("Parse failed -min range");
                }
                catch (Exception)
                {
                    _isValid = false;
                    _errorMessage = "Time is invalid.";
                    InvokePropertyChanged("IsValid");
                    InvokePropertyChanged("ValidationMessage");
                    return;
                }

                _selectedDateTime = _selectedDateTime.Value.ChangeTime(h, m, 0, 0);
                Revalidate();
                InvokePropertyChanged("SelectedDateTime");
                InvokePropertyChanged("SelectedTimeString");
            }
        }

        public string RangeLimitMessage => BuildRangeLimitMessage();

        public string ValidationMessage => _errorMessage;

        public bool IsValid => _isValid;

        public DateTime MinDateTime
        {
            get => _minDateTime;
            set
            {
                _minDateTime = value;
                InvokePropertyChanged("MinDateTime");
            }
        }

        public DateTime MaxDateTime
        {
            get => _maxDateTime;
            set
            {
                _maxDateTime = value;
                InvokePropertyChanged("MaxDateTime");
            }
        }

        public bool EnableRangeLimits
        {
            get => _enableRangeLimits;
            set
            {
                _enableRangeLimits = value;
                InvokePropertyChanged("EnableRangeLimits");
                // Re-announces both limits so bound views refresh them. IsValid is not recomputed
                // here.
                InvokePropertyChanged("MinDateTime");
                InvokePropertyChanged("MaxDateTime");
            }
        }

        private void Revalidate()
        {
            // Each run starts from valid with an empty message, so earlier errors, including "Time
            // is invalid.", are cleared.
            _isValid = true;
            _errorMessage = "";
            if (_selectedDateTime == null)
            {
                // A null value is invalid, but its message stays empty.
                _isValid = false;
                InvokePropertyChanged("IsValid");
                InvokePropertyChanged("ValidationMessage");
                return;
            }

            if (!_enableRangeLimits)
            {
                InvokePropertyChanged("IsValid");
                InvokePropertyChanged("ValidationMessage");
                return;
            }

            // Both bounds are inclusive: a value equal to MaxDateTime passes, and one a minute
            // later fails.
            if (_selectedDateTime < _minDateTime || _selectedDateTime > _maxDateTime)
            {
                _isValid = false;
                if (_errorMessage.Length > 0)
                    _errorMessage += "\n";
                _errorMessage += "Date must be within stated range.";
            }

            InvokePropertyChanged("IsValid");
            InvokePropertyChanged("ValidationMessage");
        }

        private string BuildRangeLimitMessage()
        {
            if (_enableRangeLimits)
                return "Data is available between " + _minDateTime.ToString("dd-MMM-yyyy HH:mm") + " and " +
                       _maxDateTime.ToString("dd-MMM-yyyy HH:mm") + ".";

            // Gives an empty string when limits are off, so a bound label shows nothing.
            return "";
        }

        #endregion

        #region Bindable properties / events

        public event PropertyChangedEventHandler PropertyChanged;

        public void InvokePropertyChanged(string propertyName)
        {
            // Copies the handler to a local so it cannot turn null between the check and the call.
            var c = PropertyChanged;
            if (c != null)
                c(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
