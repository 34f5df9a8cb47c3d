/*
 * Date picker control, optionally with an hour choice, that hands back the picked moment in UTC.
 * Callers set SelectedDate and AllowHourSelection, may narrow the range with SetDateLimits, and
 * then call InitTimePanel to show the choice. GetSelectedDateTime reads it back.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer
{
    /// <summary>
    /// Interaction logic for DateSelector.xaml
    /// </summary>
    public partial class DateSelector : UserControl
    {
        DateTime MinDate { get; set; } = DateTime.MinValue;
        /// <summary>
        /// The upper limit defaults to the moment the control is created, so later dates are not
        /// offered until SetDateLimits is called.
        /// </summary>
        DateTime MaxDate { get; set; } = DateTime.Now;

        public Button OkBtn { get; set; }

        public bool AllowHourSelection { get; set; }

        public DateTime SelectedDate { get; set; }

        public DateSelector()
        {
            InitializeComponent();

            Selector.DisplayDateStart = MinDate;
            Selector.DisplayDateEnd = MaxDate;
        }

        /// <summary>
        /// Fills the hour list with 24 entries labelled 00:00 to 23:00 and preselects the one
        /// matching SelectedDate's hour, so 14:30 selects 14:00. When hour selection is off, the
        /// panel is collapsed instead.
        /// </summary>
        public void InitTimePanel()
        {
            Selector.SelectedDate = SelectedDate;
            Selector.DisplayDate = SelectedDate;

            if (!AllowHourSelection)
            {
                TimePanel.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            TimePanel.Visibility = System.Windows.Visibility.Visible;

            TimeComboItem selected_item = null;
            var selected_hour = SelectedDate.Hour;

            TimeCombo.Items.Clear();
            for(int i = 0; i <= 23; i++)
            {
                var lbl = i.ToString("D2") + ":00";
                var item = new TimeComboItem() { Label = lbl, Hour = i };
                TimeCombo.Items.Add(item);

                if (selected_hour == i)
                    selected_item = item;
            }

            TimeCombo.SelectedItem = selected_item;
        }

        /// <summary>
        /// Releases the mouse capture the calendar keeps after a day is clicked, so the next click
        /// reaches other controls such as the OK button.
        /// </summary>
        void CalendarPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var elt = Mouse.Captured as System.Windows.Controls.Primitives.CalendarItem;
            if (elt != null)
            {
                Mouse.Capture(null);
            }
        }

        public void SetDateLimits(DateTime earliest, DateTime latest)
        {
            Selector.DisplayDateStart = earliest;
            Selector.DisplayDateEnd = latest;

            MinDate = earliest;
            MaxDate = latest;
        }

        /// <summary>
        /// A selection outside the limits, or no selection, yields the current UTC time without
        /// updating SelectedDate. With an hour chosen, the result is treated as local time and
        /// converted to UTC. Otherwise, including hour selection with no item picked, midnight of
        /// the date is relabelled as UTC without shifting.
        /// </summary>
        public DateTime GetSelectedDateTime()
        {
            if (Selector.SelectedDate != null &&
                Selector.SelectedDate >= MinDate.Date &&
                Selector.SelectedDate <= MaxDate)
            {
                var date = Selector.SelectedDate.Value;
                if (AllowHourSelection)
                {
                    var selected_hour = TimeCombo.SelectedItem as TimeComboItem;
                    if (selected_hour != null)
                    {
                        int hour = selected_hour.Hour;
                        SelectedDate = new DateTime(date.Year, date.Month, date.Day, hour, 0, 0);
                        return SelectedDate.ToUniversalTime();
                    }
                }

                SelectedDate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                return DateTime.SpecifyKind(SelectedDate,DateTimeKind.Utc);
            }

            return DateTime.UtcNow;
        }
    }

    public class TimeComboItem
    {
        public string Label { set; get; }
        public int Hour { set; get; }
    }
}
