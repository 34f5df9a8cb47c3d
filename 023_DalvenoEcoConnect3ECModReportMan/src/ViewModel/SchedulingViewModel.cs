/*
 * Backs a WPF scheduling screen that edits report schedules as seven-field cron expressions and
 * saves them through the report service. For each of minute, hour, day-of-month, month,
 * day-of-week and year it holds one cron field string plus the UI state that produces it: a
 * SelectType mode, a checkbox list of DisplayItem and start/end range bounds. Edits flow both
 * ways: UI changes rebuild a field through UpdateCronString or the ConstructBetween helpers, while
 * assigning a field string (as ParserCronString does when a saved schedule is selected) parses it
 * back into mode, checkbox and range state. The mode and field setters call each other, and each
 * loop stops at an equality guard when a value comes back unchanged. CronString joins the fields
 * behind a fixed seconds value of 0, and SaveScheduling and DeleteSchedule write through the
 * report service adaptor and then reload AllSchedulings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect.Distribution.Components;
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.Distribution.ServiceAdaptor;
using Dalveno.EcoConnect.Distribution.ViewModel;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect3.ECModReportManager.Model;
using Dalveno.EcoConnect3.ECModReportManager.Report;
using Dalveno.EcoConnect3.EcoConnectReportSvc;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect3.EcoConnectReportSvc.Models;
using NodaTime;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel
{
    /// <summary>
    /// Notifications are raised by hand, so auto-properties such as StartDate, Recipients and
    /// WarningMsg refresh the view only when another member calls OnPropertyChanged for them.
    /// </summary>
    public class SchedulingViewModel : NotifyPropertyChanged
    {
        #region Private
        /// <summary>
        /// The schedule being edited; null means a new one, and SaveScheduling creates the object
        /// when it first saves.
        /// </summary>
        private Scheduling _schedulingModel;
        #region CRON Strings
        /// <summary>
        /// These defaults build the expression "0 0 * * * ? *", every hour at minute 0, which
        /// ResetCrons restores.
        /// </summary>
        private string _cronYearString = "*";
        private string _cronMonthString = "*";
        private string _cronDayString = "*";
        private string _cronHourString = "*";
        /// <summary>
        /// Day-of-week field; "?" leaves it unconstrained while the day-of-month field carries the
        /// schedule, and the day-type branches and UpdateCronString set one of the pair to "?"
        /// whenever they write the other.
        /// </summary>
        private string _cronDateString = "?";
        /// <summary>
        /// Minute uses "0" rather than "*" for Any, so an unrestricted minute still fires once per
        /// matching hour.
        /// </summary>
        private string _cronMinuteString = "0";

        /// <summary>
        /// Modes start as SelectType.Any, the first enum member, so the ConstructBetween helpers
        /// write nothing until a Betweens mode is chosen.
        /// </summary>
        private SelectType _yearType;
        private SelectType _monthType;
        private SelectType _dayType;
        private SelectType _hourType;
        private SelectType _minuteType;
        
        /// <summary>
        /// Range bounds as display text: years as digits, months as month names, hours and minutes
        /// zero-padded to two digits. The cron setters write these fields directly, bypassing the
        /// property setters.
        /// </summary>
        private string _startYear;
        private string _endYear;
        private string _startMonth;
        private string _endMonth;
        private string _startHour;
        private string _endHour;
        private string _startMinute;
        private string _endMinute;
        #endregion

        /// <summary>
        /// Overwritten by each CronString read, so it holds the last value read or assigned.
        /// </summary>
        private string _cronString;
        private long? _selectedDistributionListId = null;
        private long? _selectedReportTemplateId = null;
        private DateTime? _endDate;

        /// <summary>
        /// Auto-property without notification; code that changes it raises
        /// OnPropertyChanged(nameof(StartDate)) itself.
        /// </summary>
        public DateTime? StartDate { get; set; } = DateTime.Now;
        #endregion
        /// <summary>
        /// ConstructSchedulingTime runs first so every option list exists before anything reads it;
        /// the service loads for templates, distribution lists and schedules then complete
        /// synchronously before the constructor returns.
        /// </summary>
        public SchedulingViewModel()
        {
            {
                ConstructSchedulingTime();
                ItemSelectionCommand = new Command(ItemSelection);
                var reportAdaptor = ReportServiceAdaptor.GetInstance();
                var d = DistributionServiceAdaptor.GetInstance();
                // Only published templates are offered; Task.Run runs the service call on the
                // thread pool and .Result blocks until it finishes.
                ReportTemplateIdWithName = Task.Run(()=>reportAdaptor.GetTemplateIdAndNameWithStatus(ReportTempleteStatus.Published)).Result;
                DistributionListIdWithName = d.GetDistributionListIdAndName(DistributionListType.Report).Result;
                AllSchedulings = new ObservableCollection<Scheduling>(Task.Run(()=>reportAdaptor.GetAllSchedulings()).Result);
                // Cancel discards unsaved edits by clearing the selection and restoring the
                // default cron fields.
                CancelCommand = new Command(param => { Reset();});
                // Delete is enabled only while a schedule is selected.
                DeleteScheduleCommand = new Command(param => DeleteSchedule(), canExecute => SelectedSchedulingModel != null);
            }
        }
        #region Public Properties
        public Dictionary<long, string> ReportTemplateIdWithName { get; set; }
        public Dictionary<long, string> DistributionListIdWithName { get; set; }
        public KeyValuePair<long, string> SelectedReportIdWithName { get; set; }
        /// <summary>
        /// Changing the list reloads Recipients synchronously from the service; clearing it to null
        /// requests id 0 through GetValueOrDefault.
        /// </summary>
        public long? SelectedDistributionListId
        {
            get { return _selectedDistributionListId; }
            set
            {
                // The guard keeps a repeated assignment of the same id from refetching the
                // recipients.
                if(_selectedDistributionListId == value)
                    return;
                _selectedDistributionListId = value;
                OnPropertyChanged(nameof(SelectedDistributionListId));
                var adaptor = DistributionServiceAdaptor.GetInstance();
                Recipients = Task.Run(() => adaptor.GetDistributionListById(this._selectedDistributionListId.GetValueOrDefault())).Result;
                OnPropertyChanged(nameof(Recipients));
            }
        }
        public List<RecipientModel> Recipients { get; set; }
        /// <summary>
        /// IsSelected is raised as well because that flag depends on the selected template.
        /// </summary>
        public long? SelectedReportTemplateId
        {
            get { return _selectedReportTemplateId; }
            set
            {
                if (SelectedReportTemplateId == value) 
                    return;
                _selectedReportTemplateId = value;
                OnPropertyChanged(nameof(SelectedReportTemplateId));
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        /// <summary>
        /// Replaced as a whole after each save or delete, with the caller raising the notification.
        /// </summary>
        public ObservableCollection<Scheduling> AllSchedulings { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand DeleteScheduleCommand { get; set; }

        /// <summary>
        /// An end earlier than StartDate sets WarningMsg but is still stored, so the check only
        /// reports.
        /// </summary>
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                if (_endDate == value)
                    return;
                // Compared only when both dates exist, so a null end date clears any warning.
                if (StartDate.HasValue && value.HasValue && value < StartDate)
                {
                    WarningMsg = "End date should be later than start date";
                }
                else
                {
                    WarningMsg = null;
                }
                _endDate = value;
                OnPropertyChanged(nameof(EndDate));
                OnPropertyChanged(nameof(WarningMsg));
            }
        }

        /// <summary>
        /// Null when the date range is valid; only EndDate's setter sets it and raises its name.
        /// </summary>
        public string WarningMsg { get; set; }
        #region Crons
        /// <summary>
        /// After changing IsSelected flags, the cron setters raise the list's property name so the
        /// checkboxes refresh.
        /// </summary>
        public ObservableCollection<DisplayItem> AvailableYears { get; set; }
        public List<DisplayItem> AvailableMonths { get; set; }
        /// <summary>
        /// AvailableDate holds the weekdays for the day-of-week field; AvailableDays holds 1 to 31
        /// for the day-of-month field.
        /// </summary>
        public List<DisplayItem> AvailableDate { get; set; }
        public List<DisplayItem> AvailableDays { get; set; }
        public List<DisplayItem> AvailableHours { get; set; }
        public List<DisplayItem> AvailableMinutes { get; set; }

        /// <summary>
        /// Bound to the checkboxes; ItemSelection reads the checkbox Tag to decide which field to
        /// rebuild.
        /// </summary>
        public ICommand ItemSelectionCommand { get; set; }

        #region Years
        /// <summary>
        /// Keeps start no later than end: a later start pulls EndYear up to match, whose setter
        /// builds the range; the trailing ConstructBetweenYearsString then writes the same text and
        /// the equality guard in CronYearString stops it. The check waits until both bounds are
        /// set, and a non-numeric value makes int.Parse throw.
        /// </summary>
        public string StartYear
        {
            get
            {
                return _startYear;
            }
            set
            {
                if (_startYear == value)
                    return;
                _startYear = value;
                OnPropertyChanged(nameof(StartYear));
                if (string.IsNullOrEmpty(_startYear) || string.IsNullOrEmpty(_endYear))
                    return;
                if (int.Parse(_startYear) > int.Parse(_endYear))
                {
                    EndYear = _startYear;
                }
                ConstructBetweenYearsString();
            }
        }
        /// <summary>
        /// Mirror of StartYear: an end earlier than the start pulls StartYear down to match.
        /// </summary>
        public string EndYear
        {
            get
            {
                return _endYear;
            }
            set
            {
                if (_endYear == value)
                    return;
                _endYear = value;
                OnPropertyChanged(nameof(EndYear));
                if (string.IsNullOrEmpty(_startYear) || string.IsNullOrEmpty(_endYear))
                    return;
                if (int.Parse(_startYear) > int.Parse(_endYear))
                {
                    StartYear = _endYear;
                }
                ConstructBetweenYearsString();
            }
        }

        #endregion

        #region Months

        /// <summary>
        /// Unlike the year bounds, month bounds are not reordered; each change rebuilds the range
        /// from the names as set, and only in Betweens mode.
        /// </summary>
        public string StartMonth
        {
            get
            {
                return _startMonth;
            }
            set
            {
                if (_startMonth == value)
                    return;
                _startMonth = value;
                OnPropertyChanged(nameof(StartMonth));
                ConstructBetweenMonthsString();
            }
        }
        public string EndMonth
        {
            get
            {
                return _endMonth;
            }
            set
            {
                if (_endMonth == value)
                    return;
                _endMonth = value;
                OnPropertyChanged(nameof(EndMonth));
                ConstructBetweenMonthsString();
            }
        }

        #endregion

        #region Hours

        /// <summary>
        /// Each change rebuilds the hour range, which takes effect only in Betweens mode.
        /// </summary>
        public string StartHour
        {
            get
            {
                return _startHour;
            }
            set
            {
                if (_startHour == value)
                    return;
                _startHour = value;
                OnPropertyChanged(nameof(StartHour));
                ConstructBetweenHourString();
            }
        }

        public string EndHour
        {
            get
            {
                return _endHour;
            }
            set
            {
                if (_endHour == value)
                    return;
                _endHour = value;
                OnPropertyChanged(nameof(EndHour));
                ConstructBetweenHourString();
            }
        }

        #endregion

        #region Minutes

        /// <summary>
        /// Each change rebuilds the minute range, which takes effect only in Betweens mode.
        /// </summary>
        public string StartMinute
        {
            get
            {
                return _startMinute;
            }
            set
            {
                if (_startMinute == value)
                    return;
                _startMinute = value;
                OnPropertyChanged(nameof(StartMinute));
                ConstructBetweenMinuteString();
            }
        }

        public string EndMinute
        {
            get
            {
                return _endMinute;
            }
            set
            {
                if (_endMinute == value)
                    return;
                _endMinute = value;
                OnPropertyChanged(nameof(EndMinute));
                ConstructBetweenMinuteString();
            }
        }

        #endregion

        #region YearType

        /// <summary>
        /// Switching mode regenerates the year field from the matching UI state: Any writes "*",
        /// Specific joins the checked years and Betweens joins the bounds. With no checked years,
        /// Specific leaves the previous field in place.
        /// </summary>
        public SelectType YearType
        {
            get
            {
                return _yearType;
            }
            set
            {
                if (_yearType == value)
                    return;
                _yearType = value;
                OnPropertyChanged(nameof(YearType));
                switch (_yearType)
                {
                    case SelectType.Any:
                        CronYearString = "*";
                        break;
                    case SelectType.Specific:
                        UpdateCronString("Year");
                        break;
                    case SelectType.Betweens:
                        ConstructBetweenYearsString();
                        break;
                }
            }
        }

        #endregion

        #region MonthType


        /// <summary>
        /// The trailing CronMonthString notification refreshes the view even when the switch left
        /// the field unchanged.
        /// </summary>
        public SelectType MonthType
        {
            get
            {
                return _monthType;
            }
            set
            {
                if (_monthType == value)
                    return;
                _monthType = value;
                OnPropertyChanged(nameof(MonthType));
                switch (_monthType)
                {
                    case SelectType.Any:
                        CronMonthString = "*";
                        break;
                    case SelectType.Specific:
                        UpdateCronString("Month");
                        break;
                    case SelectType.Betweens:
                        ConstructBetweenMonthsString();
                        break;
                }
                OnPropertyChanged(nameof(CronMonthString));
            }
        }
        #endregion

        #region DayType

        /// <summary>
        /// Covers both day fields: Any and the last-day modes set day-of-week to "?", Specific
        /// rebuilds day-of-month from AvailableDays and SpecificDate rebuilds day-of-week from
        /// AvailableDate. Betweens has no branch, so choosing it changes no field.
        /// </summary>
        public SelectType DayType
        {
            get
            {
                return _dayType;
            }
            set
            {
                if (_dayType == value)
                    return;
                _dayType = value;
                OnPropertyChanged(nameof(DayType));
                switch (_dayType)
                {
                    case SelectType.Any:
                        CronDayString = "*";
                        CronDateString = "?";
                        break;
                    case SelectType.Specific:
                        UpdateCronString("Day");
                        break;
                    case SelectType.SpecificDate:
                        UpdateCronString("Date");
                        break;
                    case SelectType.LastDay:
                        //Last day of month
                        CronDateString = "?";
                        CronDayString = "L";
                        break;
                    case SelectType.LastWeekDay:
                        CronDateString = "?";
                        // "LW" in the day-of-month field selects the last weekday, Monday to
                        // Friday, of the month.
                        CronDayString = "LW";
                        break;
                }
            }
        }

        #endregion

        #region HourType

        public SelectType HourType
        {
            get
            {
                return _hourType;
            }
            set
            {
                if (_hourType == value)
                    return;
                _hourType = value;
                OnPropertyChanged(nameof(HourType));
                switch (_hourType)
                {
                    case SelectType.Any:
                        {
                            CronHourString = "*";
                            break;
                        }
                    case SelectType.Specific:
                        UpdateCronString("Hour");
                        break;
                    case SelectType.Betweens:
                        ConstructBetweenHourString();
                        break;
                }
            }
        }

        #endregion

        #region MinuteType

        /// <summary>
        /// Any writes "0" instead of "*", matching the normalisation in CronMinuteString's setter.
        /// </summary>
        public SelectType MinuteType
        {
            get
            {
                return _minuteType;
            }
            set
            {
                if (_minuteType == value)
                    return;
                _minuteType = value;
                OnPropertyChanged(nameof(MinuteType));
                switch (_minuteType)
                {
                    case SelectType.Any:
                        {
                            CronMinuteString = "0";
                            break;
                        }
                    case SelectType.Specific:
                        UpdateCronString("Minute");
                        break;
                    case SelectType.Betweens:
                        ConstructBetweenMinuteString();
                        break;
                }
            }
        }

        #endregion

        #region CronYearString

        /// <summary>
        /// Parses an incoming year field back into UI state: "*" selects Any, a dash pair fills the
        /// bounds and anything else is a comma list of checked years. The bounds go to the backing
        /// fields so the StartYear/EndYear reordering does not run while parsing.
        /// </summary>
        public string CronYearString
        {
            get
            {
                return _cronYearString;
            }
            set
            {
                if (_cronYearString == value)
                    return;
                _cronYearString = value;
                OnPropertyChanged(nameof(CronYearString));
                OnPropertyChanged(nameof(CronString));
                OnPropertyChanged(nameof(CronStringInEnglish));
                if (_cronYearString == "*")
                {
                    YearType = SelectType.Any;
                    return;
                }
                if (_cronYearString.Contains("-"))
                {
                    //Betweens contains:
                    var years = _cronYearString.Split(new[] { "-" },
                        StringSplitOptions.RemoveEmptyEntries);
                    // With any other number of parts the old bounds stay, yet the mode still
                    // becomes Betweens.
                    if (years.Length == 2)
                    {
                        _startYear = years[0];
                        _endYear = years[1];
                    }
                    OnPropertyChanged(nameof(StartYear));
                    OnPropertyChanged(nameof(EndYear));
                    YearType = SelectType.Betweens;
                    return;
                }
                var selectedYears = _cronYearString.Split(new[] { "," },
                    StringSplitOptions.RemoveEmptyEntries);
                // Matching is by Name, so a year outside the 20-year window of AvailableYears
                // stays in the field but shows no checkbox.
                foreach (var year in AvailableYears)
                {
                    year.IsSelected = selectedYears.Contains(year.Name);
                }
                OnPropertyChanged(nameof(AvailableYears));
                YearType = SelectType.Specific;
            }
        }

        #endregion

        #region CronMonthString

        /// <summary>
        /// Month fields are numeric; a range such as "3-6" is turned back into the display names of
        /// items 3 and 6 for the StartMonth and EndMonth pickers.
        /// </summary>
        public string CronMonthString
        {
            get
            {
                return _cronMonthString;
            }
            set
            {
                if (_cronMonthString == value)
                    return;
                _cronMonthString = value;
                OnPropertyChanged(nameof(CronMonthString));
                OnPropertyChanged(nameof(CronString));
                OnPropertyChanged(nameof(CronStringInEnglish));
                if (_cronMonthString == "*")
                {
                    MonthType = SelectType.Any;
                    return;
                }
                if (_cronMonthString.Contains("-"))
                {
                    var results = _cronMonthString.Split(new[] { "-" },
                        StringSplitOptions.RemoveEmptyEntries);
                    if (results.Length == 2)
                    {
                        // SingleOrDefault yields null for a number outside 1 to 12, leaving that
                        // bound empty.
                        _startMonth = AvailableMonths.SingleOrDefault(m => m.Value == int.Parse(results[0]))?.Name;
                        _endMonth = AvailableMonths.SingleOrDefault(m => m.Value == int.Parse(results[1]))?.Name;
                    }
                    OnPropertyChanged(nameof(StartMonth));
                    OnPropertyChanged(nameof(EndMonth));
                    MonthType = SelectType.Betweens;
                    return;
                }

                {
                    //Should be specific
                    string[] results = _cronMonthString.Split(new[] { "," },
                        StringSplitOptions.RemoveEmptyEntries);
                    // A list such as "2,11" checks the items with values 2 and 11 and unchecks the
                    // rest.
                    AvailableMonths.ForEach(m => m.IsSelected = results.Contains(m.Value.ToString()));
                }
                OnPropertyChanged(nameof(AvailableMonths));
                MonthType = SelectType.Specific;
            }
        }

        #endregion

        #region CronDayString

        /// <summary>
        /// The special tokens are tested first; "?" means the day-of-week field drives the
        /// schedule, so the mode becomes SpecificDate. Any other text is a comma list of day
        /// numbers.
        /// </summary>
        public string CronDayString
        {
            get
            {
                return _cronDayString;
            }
            set
            {
                if (_cronDayString == value)
                    return;
                _cronDayString = value;
                OnPropertyChanged(nameof(CronDayString));
                OnPropertyChanged(nameof(CronString));
                OnPropertyChanged(nameof(CronStringInEnglish));
                if (_cronDayString == "*")
                {
                    DayType = SelectType.Any;
                    return;
                }
                if (_cronDayString == "L")
                {
                    DayType = SelectType.LastDay;
                    return;
                }
                if (_cronDayString == "LW")
                {
                    DayType = SelectType.LastWeekDay;
                    return;
                }
                if (_cronDayString == "?")
                {
                    DayType = SelectType.SpecificDate;
                    return;
                }
                {
                    //Should be specific
                    string[] results = _cronDayString.Split(new[] { "," },
                        StringSplitOptions.RemoveEmptyEntries);
                    AvailableDays.ForEach(d => d.IsSelected = results.Contains(d.Value.ToString()));
                }
                OnPropertyChanged(nameof(AvailableDays));
                DayType = SelectType.Specific;
            }
        }

        #endregion

        #region CronHourString

        /// <summary>
        /// Range bounds are reformatted with "00", so "8-17" becomes "08" and "17", the same text
        /// as the AvailableHours names.
        /// </summary>
        public string CronHourString
        {
            get
            {
                return _cronHourString;
            }
            set
            {
                if (_cronHourString == value)
                    return;
                _cronHourString = value;
                OnPropertyChanged(nameof(CronHourString));
                OnPropertyChanged(nameof(CronString));
                OnPropertyChanged(nameof(CronStringInEnglish));
                if (_cronHourString == "*")
                {
                    HourType = SelectType.Any;
                    return;
                }
                if (_cronHourString.Contains("-"))
                {
                    var times = _cronHourString.Split(new[] { "-" },
                        StringSplitOptions.RemoveEmptyEntries);
                    if (times.Length == 2)
                    {
                        _startHour = int.Parse(times[0]).ToString("00");
                        _endHour = int.Parse(times[1]).ToString("00");
                    }
                    OnPropertyChanged(nameof(StartHour));
                    OnPropertyChanged(nameof(EndHour));
                    HourType = SelectType.Betweens;
                    return;
                }
                {
                    //Should be specific
                    string[] results = _cronHourString.Split(new[] { "," },
                        StringSplitOptions.RemoveEmptyEntries);
                    AvailableHours.ForEach(h => h.IsSelected = results.Contains(h.Value.ToString()));
                }
                OnPropertyChanged(nameof(AvailableHours));
                HourType = SelectType.Specific;
            }
        }

        #endregion

        #region CronDateString

        /// <summary>
        /// "*" and "?" change no UI state. A list is matched case-insensitively against the first
        /// three letters of each weekday name, so "Mon,Wed" or "MON,WED" checks Monday and
        /// Wednesday.
        /// </summary>
        public string CronDateString
        {
            get
            {
                return _cronDateString;
            }
            set
            {
                if (_cronDateString == value)
                    return;
                _cronDateString = value;
                OnPropertyChanged(nameof(CronDateString));
                OnPropertyChanged(nameof(CronString));
                OnPropertyChanged(nameof(CronStringInEnglish));
                if (_cronDateString == "*" || _cronDateString == "?")
                    return;
                {
                    //Should be specific
                    var results = _cronDateString.ToUpper().Split(new[] { "," },
                        StringSplitOptions.RemoveEmptyEntries);
                    AvailableDate.ForEach(dt=>dt.IsSelected = results.Contains(dt.Name.Substring(0,3).ToUpper()));
                }
                OnPropertyChanged(nameof(AvailableDate));
                DayType = SelectType.SpecificDate;
            }
        }

        #endregion

        #region CronMinuteString

        /// <summary>
        /// An incoming "*" is stored as "0", so both spellings select Any. CronStringInEnglish is
        /// raised last, once the mode and range state are settled.
        /// </summary>
        public string CronMinuteString
        {
            get
            {
                return _cronMinuteString;
            }
            set
            {
                if (_cronMinuteString == value)
                    return;
                if (value == "*")
                    value = "0";
                _cronMinuteString = value;
                OnPropertyChanged(nameof(CronMinuteString));
                OnPropertyChanged(nameof(CronString));
                if (_cronMinuteString == "0")
                    MinuteType = SelectType.Any;
                else if (_cronMinuteString.Contains("-"))
                {
                    var mins = _cronMinuteString.Split(new[] { "-" },
                        StringSplitOptions.RemoveEmptyEntries);
                    if (mins.Length == 2)
                    {
                        _startMinute = int.Parse(mins[0]).ToString("00");
                        _endMinute = int.Parse(mins[1]).ToString("00");
                    }
                    OnPropertyChanged(nameof(StartMinute));
                    OnPropertyChanged(nameof(EndMinute));
                    MinuteType = SelectType.Betweens;
                }
                else
                {
                    var mins = _cronMinuteString.Split(new[] { "," },
                        StringSplitOptions.RemoveEmptyEntries);
                    AvailableMinutes.ForEach(m => m.IsSelected = mins.Contains(m.Value.ToString()));
                    MinuteType = SelectType.Specific;
                    OnPropertyChanged(nameof(AvailableMinutes));
                }

                OnPropertyChanged(nameof(CronStringInEnglish));
            }
        }

        #endregion
        #endregion

        #region CronString

        /// <summary>
        /// Seven space-separated fields: a fixed seconds value of 0, then minute, hour,
        /// day-of-month, month, day-of-week and year, the positions ParserCronString reads back.
        /// The getter always rebuilds from the six field strings.
        /// </summary>
        public string CronString
        {
            get
            {
                _cronString = $"0 {CronMinuteString} {CronHourString} {CronDayString} {CronMonthString} {CronDateString} {CronYearString}";
                return _cronString;
            }
            set
            {
                if (_cronString == value)
                    return;
                _cronString = value;
                OnPropertyChanged(nameof(CronString));
                OnPropertyChanged(nameof(CronStringInEnglish));
            }
        }

        /// <summary>
        /// Computed on every read by CronExpressDescriptor; the cron setters raise its name so the
        /// description refreshes.
        /// </summary>
        public string CronStringInEnglish
        {
            get
            {
                return CronExpressDescriptor.GetDescription(CronString);
            }
        }
        #endregion

        #region IsSelected
        /// <summary>
        /// True when some saved schedule already uses the selected template id.
        /// </summary>
        public bool IsSelected
        {
            get { return AllSchedulings.Any(s => s.TemplateId == SelectedReportTemplateId); }
        }
        #endregion

        #region SelectedSchedulingModel
        /// <summary>
        /// Loads a saved schedule into the editor: ids, dates in local time and the cron fields
        /// through ParserCronString. Null clears the ids and dates and resets the cron fields to
        /// their defaults.
        /// </summary>
        public Scheduling SelectedSchedulingModel
        {
            get { return _schedulingModel; }
            set
            {
                if (_schedulingModel == value)
                    return;
                _schedulingModel = value;
                OnPropertyChanged(nameof(SelectedSchedulingModel));
                SelectedReportTemplateId = _schedulingModel?.TemplateId;
                SelectedDistributionListId = _schedulingModel?.DistributionListId;
                // A missing date stays null; a stored one is shown in local time.
                StartDate = _schedulingModel?.StartDate != null ? Convert.ToDateTime(_schedulingModel.StartDate).ToLocalTime() : (DateTime?)null;
                EndDate = _schedulingModel?.EndDate != null ? Convert.ToDateTime(_schedulingModel.EndDate).ToLocalTime() : (DateTime?)null;
                OnPropertyChanged(nameof(IsSelected));
                OnPropertyChanged(nameof(StartDate));
                // A null or malformed schedule string resets the cron fields to their defaults.
                ParserCronString(_schedulingModel?.Schedule);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Opens a name dialog, then fills the edited or a new Scheduling from the view-model state
        /// and sends it to the report service. The dialog receives existing ids and descriptions,
        /// and its OK button is enabled through a binding to EnableOkButton on the dialog's view
        /// model. After saving, the list is reloaded and the saved schedule reselected by its
        /// trimmed name.
        /// </summary>
        public async void SaveScheduling()
        {
            
            var saveViewModel = new SaveComponentViewModel(_schedulingModel?.Description, null, AllSchedulings.ToDictionary(k => k.SchedulingId, v => v.Description))
            {
                HasDescription = false,
                SaveUiModel = SaveUiModel.Schedule,
            };
            var savePage = new SaveUiComponent
            {
                DataContext = saveViewModel
            };
            var dialog = new ModernDialog
            {
                Title = "Save Scheduling",
                Content = savePage
            };
            dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
            dialog.OkButton.DataContext = saveViewModel;
            dialog.OkButton.SetBinding(Button.IsEnabledProperty, new System.Windows.Data.Binding("EnableOkButton"));
            var result = dialog.ShowDialog();
            // Cancelling or closing the dialog returns without touching the model.
            if (result != true)
                return;
            var adaptor = ReportServiceAdaptor.GetInstance();
            // A new schedule is created on the field rather than through the property setter, so
            // no editor state is reloaded before the save.
            if (_schedulingModel == null)
                _schedulingModel = new Scheduling();
            // Takes the id reported by the dialog, or 0 when it reports none.
            _schedulingModel.SchedulingId = saveViewModel.Id.GetValueOrDefault();
            _schedulingModel.TemplateId = SelectedReportTemplateId.GetValueOrDefault();
            _schedulingModel.DistributionListId = _selectedDistributionListId.GetValueOrDefault();
            _schedulingModel.Description = saveViewModel.Name.Trim();
            // Dates go out as UTC ISO-8601 text with milliseconds; a local 14:30 at UTC+2 is
            // written as ...T12:30:00.000Z.
            _schedulingModel.StartDate = StartDate?.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            _schedulingModel.EndDate = EndDate?.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            _schedulingModel.Schedule = CronString;
            // Stores the machine's TZDB time-zone id from NodaTime alongside the expression.
            _schedulingModel.CronTimeZone = DateTimeZoneProviders.Tzdb.GetSystemDefault().Id;
            // SelectedSchedulingModel returns _schedulingModel, so this sends the object filled
            // above.
            await adaptor.SaveScheduling(SelectedSchedulingModel);
            AllSchedulings =
                new ObservableCollection<Scheduling>(
                    Task.Run(() => adaptor.GetAllSchedulings()).Result);
            OnPropertyChanged(nameof(AllSchedulings));
            // Matched by trimmed description; SingleOrDefault throws if two schedules share it and
            // yields null if none does.
            SelectedSchedulingModel =
                AllSchedulings.SingleOrDefault(s => s.Description == saveViewModel.Name.Trim());
        }
        /// <summary>
        /// Asks for confirmation, deletes the selected schedule by id, reloads the list and clears
        /// the editor. Reached through DeleteScheduleCommand, whose canExecute requires a
        /// selection.
        /// </summary>
        private async void DeleteSchedule()
        {
            var confirmDelete = new ModernDialog
            {
                Title = "Delete schedule",
                Content = $"Do you want to delete this schedule {SelectedSchedulingModel.Description}?"
            };
            confirmDelete.Buttons = new[] { confirmDelete.YesButton, confirmDelete.NoButton };
            var result = confirmDelete.ShowDialog();
            if (result != true)
                return;
            var adaptor = ReportServiceAdaptor.GetInstance();
            await adaptor.DeleteScheduling(SelectedSchedulingModel.SchedulingId);
            AllSchedulings =
                new ObservableCollection<Scheduling>(
                    Task.Run(() => adaptor.GetAllSchedulings()).Result);
            OnPropertyChanged(nameof(AllSchedulings));
            Reset();
        }
        #region Private Methods

        /// <summary>
        /// Builds every option list and sets the range bounds to the current year, month, hour and
        /// minute; years span 20 from the current one. DayOfWeek values run from Sunday 0 to
        /// Saturday 6, the indexes UpdateRangeString uses for abbreviated names. Because all modes
        /// are still Any, the bound setters write no cron field here.
        /// </summary>
        private void ConstructSchedulingTime()
        {
            var now = System.DateTime.Now;
            AvailableYears = new ObservableCollection<DisplayItem>(Enumerable.Range(now.Year, 20).Select(y => new DisplayItem { Name = y.ToString(), Value = y }));
            OnPropertyChanged(nameof(AvailableYears));
            AvailableMonths = Enumerable.Range(1, 12).Select(m => new DisplayItem { Name = m.GetMonthName(), Value = m }).ToList();
            OnPropertyChanged(nameof(AvailableMonths));
            AvailableDate = Enum.GetNames(typeof(DayOfWeek)).Select(dt => new DisplayItem { Name = dt, Value = (int)Enum.Parse(typeof(DayOfWeek), dt) }).ToList();
            OnPropertyChanged(nameof(AvailableDate));
            AvailableDays = Enumerable.Range(1, 31).Select(d => new DisplayItem { Name = d.ToString("00"), Value = d }).ToList();
            OnPropertyChanged(nameof(AvailableDays));
            AvailableHours = Enumerable.Range(0, 24).Select(h => new DisplayItem { Name = h.ToString("00"), Value = h }).ToList();
            OnPropertyChanged(nameof(AvailableHours));
            AvailableMinutes = Enumerable.Range(0, 60).Select(m => new DisplayItem { Name = m.ToString("00"), Value = m }).ToList();
            OnPropertyChanged(nameof(AvailableMinutes));

            // StartYear is set while EndYear is still null, so the ordering check is skipped until
            // both exist.
            StartYear = AvailableYears?.FirstOrDefault()?.Name;
            EndYear = AvailableYears?.FirstOrDefault()?.Name;

            StartMonth = now.Month.GetMonthName();
            EndMonth = now.Month.GetMonthName();
            StartHour = now.Hour.ToString("00");
            EndHour = now.Hour.ToString("00");
            StartMinute = now.Minute.ToString("00");
            EndMinute = now.Minute.ToString("00");
        }

        /// <summary>
        /// The Tag names the field to rebuild and should match one of UpdateCronString's cases;
        /// other tags do nothing, and an argument that is not a CheckBox is ignored.
        /// </summary>
        private void ItemSelection(object obj)
        {
            var checkbox = obj as CheckBox;
            var tag = checkbox?.Tag;
            if (checkbox == null)
                return;
            UpdateCronString(tag.ToString());
            
        }

        /// <summary>
        /// Returns null for an empty selection so callers keep the previous field rather than
        /// writing an empty one. Items are sorted by value and joined by commas: hours 17 and 8
        /// become "8,17". With tag "Date" the values index invariant abbreviated day names, so
        /// Wednesday (3) and Monday (1) become "Mon,Wed".
        /// </summary>
        private string UpdateRangeString(List<DisplayItem> selectedItems, string tag = null)
        {
            if (!selectedItems.Any())
                return null;
            var items = selectedItems.OrderBy(i => i.Value);
            List<string> strs;

            // Month and the default branch produce the same numeric text.
            switch (tag)
            {
                case "Month":
                    strs = items.Select(i => i.Value.ToString()).ToList();
                    break;
                case "Date":
                    strs = items.Select(d => CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames[d.Value].ToString()).ToList();
                    break;
                default:
                    strs = items.Select(i => i.Value.ToString()).ToList();
                    break;
            }
            return string.Join(",", strs);
        }

        /// <summary>
        /// Rebuilds one cron field from its checked items. Writing a day-of-week list sets
        /// day-of-month to "?" and the reverse, so only one of the two constrains the schedule. An
        /// empty selection breaks out without changing anything.
        /// </summary>
        private void UpdateCronString(string tag)
        {
            switch (tag)
            {
                case "Year":
                    {
                        string cron_year;
                        if ((cron_year = UpdateRangeString(AvailableYears.Where(y => y.IsSelected).ToList())) == null)
                            break;
                        CronYearString = cron_year;
                        break;
                    }
                case "Month":
                    {
                        string cron_month;
                        if ((cron_month = UpdateRangeString(AvailableMonths.FindAll(m => m.IsSelected), tag)) == null)
                            break;
                        CronMonthString = cron_month;
                        break;
                    }
                case "Date":
                    {
                        string cronDate;
                        if ((cronDate = UpdateRangeString(AvailableDate.FindAll(s => s.IsSelected), tag)) == null)
                            break;
                        CronDateString = cronDate;
                        CronDayString = "?";
                        break;
                    }
                case "Day":
                    {
                        string cron_days;
                        if ((cron_days = UpdateRangeString(AvailableDays.FindAll(s => s.IsSelected))) == null)
                            break;
                        CronDayString = cron_days;
                        CronDateString = "?";
                        break;
                    }
                case "Hour":
                    {
                        string cron_hours;
                        if ((cron_hours = UpdateRangeString(AvailableHours.FindAll(s => s.IsSelected))) == null)
                            break;
                        CronHourString = cron_hours;
                        break;
                    }
                case "Minute":
                    {
                        string cron_minutes;
                        if ((cron_minutes = UpdateRangeString(AvailableMinutes.FindAll(s => s.IsSelected))) != null)
                            CronMinuteString = cron_minutes;
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs only in Betweens mode; month names are turned into numbers, so the field reads like
        /// "3-6".
        /// </summary>
        private void ConstructBetweenMonthsString()
        {
            if (MonthType != SelectType.Betweens)
                return;
            CronMonthString = $"{_startMonth.GetMonthNumber()}-{_endMonth.GetMonthNumber()}";
        }

        /// <summary>
        /// Runs only in Betweens mode; the year setters have already put the bounds in order.
        /// </summary>
        private void ConstructBetweenYearsString()
        {
            if (YearType != SelectType.Betweens)
                return;
            CronYearString = _startYear + "-" + _endYear;
        }

        /// <summary>
        /// Bounds keep their two-digit form, so 8 to 17 is written "08-17".
        /// </summary>
        private void ConstructBetweenHourString()
        {
            if (HourType != SelectType.Betweens)
                return;
            CronHourString = _startHour + "-" + _endHour;
        }

        private void ConstructBetweenMinuteString()
        {
            if (MinuteType != SelectType.Betweens)
                return;
            CronMinuteString = _startMinute + "-" + _endMinute;
        }

        /// <summary>
        /// Splits on spaces and requires exactly seven fields, otherwise it resets to the defaults;
        /// the leading seconds field is not read. A "?" in day-of-month switches DayType and may
        /// rebuild day-of-week from the current checkboxes, but day-of-week is assigned afterwards,
        /// so its stored value wins.
        /// </summary>
        private void ParserCronString(string cronString)
        {
            var values = cronString?.Split(new[] { " " },
                StringSplitOptions.RemoveEmptyEntries);
            if (values == null || values.Length != 7)
            {
                ResetCrons();
                return;
            }
            CronMinuteString = values[1];
            CronHourString = values[2];
            CronDayString = values[3];
            CronMonthString = values[4];
            CronDateString = values[5];
            CronYearString = values[6];
        }
        #endregion

        #region Methods
        /// <summary>
        /// The final notification covers CronString when every field already held its default and
        /// no setter raised it.
        /// </summary>
        private void ResetCrons()
        {
            CronYearString = "*";
            CronMonthString = "*";
            CronDateString = "?";
            CronDayString = "*";
            CronHourString = "*";
            CronMinuteString = "0";
            OnPropertyChanged(nameof(CronString));
        }
        /// <summary>
        /// Clearing SelectedSchedulingModel resets ids and cron fields through its setter; the
        /// following lines cover the case where nothing was selected and that setter returned
        /// early. StartDate goes back to now.
        /// </summary>
        private void Reset()
        {
            SelectedSchedulingModel = null;
            SelectedDistributionListId = null;
            SelectedReportTemplateId = null;
            StartDate = DateTime.Now;
            EndDate = null;
            OnPropertyChanged(nameof(StartDate));
            ResetCrons();
        }

        #endregion

        /// <summary>
        /// DayType's switch handles every member but Betweens; the year, month, hour and minute
        /// switches use only Any, Specific and Betweens.
        /// </summary>
        public enum SelectType
        {
            Any,
            Specific,
            Betweens,
            SpecificDate,
            LastDay,
            LastWeekDay
        }
    }
}
