/*
 * View model of the date range dialog (DateRangeSelector): the caller sets the limits MinDate and
 * MaxDate and the current StartDate and EndDate, the user edits the two dates, and the caller
 * reads them back after OK. The range rule is the one of 002's DateRangeUC: both dates set, both
 * inside the limits (the limits themselves pass), and the start not after the end. EnableOkButton
 * is true only while the rule holds; RangeError and OrderError tell the view which message to show.
 */
using System;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;

namespace Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels
{
    public class DateRangeSelectorViewModel : NotifyPropertyChanged
    {
        private DateTime _minDate;
        private DateTime _maxDate;
        private DateTime? _startDate;
        private DateTime? _endDate;

        public DateTime MinDate
        {
            get { return _minDate; }
            set { _minDate = value; OnPropertyChanged(); OnPropertyChanged(nameof(RangeMessage)); OnRangeChanged(); }
        }

        public DateTime MaxDate
        {
            get { return _maxDate; }
            set { _maxDate = value; OnPropertyChanged(); OnPropertyChanged(nameof(RangeMessage)); OnRangeChanged(); }
        }

        public DateTime? StartDate
        {
            get { return _startDate; }
            set { _startDate = value; OnPropertyChanged(); OnRangeChanged(); }
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set { _endDate = value; OnPropertyChanged(); OnRangeChanged(); }
        }

        /// <summary>
        /// A date is missing or lies outside MinDate..MaxDate.
        /// </summary>
        public bool RangeError => !IsWithinLimits(StartDate) || !IsWithinLimits(EndDate);

        /// <summary>
        /// The start is after the end (false while either is missing).
        /// </summary>
        public bool OrderError => EndDate < StartDate;

        public bool EnableOkButton => !RangeError && !OrderError;

        public string RangeMessage => "- Dates must be between " + MinDate.ToString("dd-MMM-yy HH:mm")
                                      + " and " + MaxDate.ToString("dd-MMM-yy HH:mm") + ".";

        private bool IsWithinLimits(DateTime? date)
        {
            return date != null && date >= MinDate && date <= MaxDate;
        }

        private void OnRangeChanged()
        {
            OnPropertyChanged(nameof(RangeError));
            OnPropertyChanged(nameof(OrderError));
            OnPropertyChanged(nameof(EnableOkButton));
        }
    }
}
