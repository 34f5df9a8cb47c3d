/*
 * Shows two date-time pickers bounded by MinDate and MaxDate, and checks them again whenever
 * either one changes. A caller sets the four date properties, then calls InitialiseCalendars to
 * fill the pickers and the limits message. Each change runs CheckRange, which redraws every red
 * border and message from scratch. StartDate and EndDate are copied back from the pickers only
 * when all checks pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbedor.CommonControls.RangeBar
{
    /// <summary>
    /// Interaction logic for DateRangeUC.xaml
    /// </summary>
    public partial class DateRangeUC : UserControl
    {
        public DateRangeUC()
        {
            InitializeComponent();
        }

        #region Public Members

        /// <summary>
        /// Inclusive limits used by the limits message and by CheckRange; set them before calling
        /// InitialiseCalendars, which writes them into the message text.
        /// </summary>
        public DateTime MinDate { get; set; }
        public DateTime MaxDate { get; set; }
        /// <summary>
        /// These seed the pickers and are overwritten only by a fully passing CheckRange, so they
        /// hold the last valid range.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set;}

        public void InitialiseCalendars()
        {
            var rangeMessage = "- Dates must be between "
                    + MinDate.ToString("dd-MMM-yy HH:mm")
                    + " and "
                    + MaxDate.ToString("dd-MMM-yy HH:mm") + ".";
               RangeErrorMsg.Text = rangeMessage;

            // Borders and messages are cleared after this, so the control opens with no error
            // shown even if the seeded dates fail the checks.
            StartDatePicker.Value = StartDate;
            EndDatePicker.Value = EndDate;

            ShowStartDateErrorBorder(false);
            ShowEndDateErrorBorder(false);
            ShowRangeErrorMessage(false);
            ShowOrderErrorMessage(false);
        }

        #region  Error Messages & Borders

        private void ShowRangeErrorMessage(bool show)
        {
            if (show)
            {
                RangeErrorMsg.Visibility = Visibility.Visible;
            }
            else
            {
                RangeErrorMsg.Visibility = Visibility.Collapsed;
            }
        }

        private void ShowOrderErrorMessage(bool show)
        {
            if (show)
            {
                OrderMsg.Visibility = Visibility.Visible;
            }
            else
            {
                OrderMsg.Visibility = Visibility.Collapsed;
            }
        }

        private void ShowEndDateErrorBorder(bool show)
        {
            Thickness thickness;
            if (show)
            {
                thickness = new Thickness(2);
            }
            else
            {
                thickness = new Thickness(0);
            }
            EndDateErrorBorder.BorderThickness = thickness;
        }

        private void ShowStartDateErrorBorder(bool show)
        {
            Thickness thickness;
            if (show)
            {
                thickness = new Thickness(2);
            }
            else
            {
                thickness = new Thickness(0);
            }
            StartDateErrorBorder.BorderThickness = thickness;
        }
       
        #endregion

        #endregion

        #region Checks

        /// <summary>
        /// Clears every marker first, then runs each check on its own, so several markers can show
        /// at once. Comparisons on the nullable picker values are false when either side is null,
        /// so an empty field is flagged only by its null check. Example: limits 1 to 31 Jan, start
        /// 10 Jan, end 5 Jan: only the order check fails, both borders turn red, OrderMsg shows and
        /// false is returned.
        /// </summary>
        public bool CheckRange()
        {
            var range = true;
            ShowStartDateErrorBorder(false);
            ShowEndDateErrorBorder(false);
            ShowRangeErrorMessage(false);
            ShowOrderErrorMessage(false);

            if (StartDatePicker.Value == null)
            {
                ShowStartDateErrorBorder(true);
                ShowRangeErrorMessage(true);
                range = false;
            }
            if (EndDatePicker.Value == null)
            {
                ShowEndDateErrorBorder(true);
                ShowRangeErrorMessage(true);
                range = false;
            }
            if ((EndDatePicker.Value < StartDatePicker.Value))
            {
                ShowStartDateErrorBorder(true);
                ShowEndDateErrorBorder(true);
                ShowOrderErrorMessage(true);
                range = false;
            }
            // A value equal to MinDate or MaxDate passes, because only strictly smaller or larger
            // values fail.
            if ((StartDatePicker.Value < MinDate) || (StartDatePicker.Value > MaxDate))
            {
                ShowStartDateErrorBorder(true);
                ShowRangeErrorMessage(true);
                range = false;
            }
            if ((EndDatePicker.Value < MinDate) || (EndDatePicker.Value > MaxDate))
            {
                ShowEndDateErrorBorder(true);
                ShowRangeErrorMessage(true);
                range = false;
            }

            // On failure the properties keep their previous values, so readers never see a
            // rejected range.
            if (range)
            {
                StartDate = (DateTime)StartDatePicker.Value;
                EndDate = (DateTime)EndDatePicker.Value;
            }
            
            return range; 
        }
        
        #endregion

        #region Events

        /// <summary>
        /// The bool result is discarded; both fields are checked again whichever picker changed.
        /// </summary>
        private void OnStartDateChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CheckRange();
        }

        private void OnEndDateChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CheckRange();
        }

        #endregion 
    }
}
