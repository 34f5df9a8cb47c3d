/*
 * Runs a date range dialog: the caller sets the four date properties before showing it, OnLoaded
 * copies them into the embedded selector and initialises its calendars, and OK copies the picked
 * start and end back only after the selector's range check passes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System;
using System.ComponentModel.Design;

namespace Welbedor.CommonControls
{
    /// <summary>
    /// Interaction logic for DateSelectDlg.xaml
    /// </summary>
    public partial class DateSelectDlg : Window
    {
        public DateTime MinDate { get; set; }
        public DateTime MaxDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public DateSelectDlg()
        {
            InitializeComponent();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // On failure the dialog stays open and StartDate and EndDate keep their values.
            if( Selector.CheckRange() == false )
                return;

            StartDate = Selector.StartDate;
            EndDate = Selector.EndDate;

            this.DialogResult = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Selector.MinDate = MinDate;
            Selector.MaxDate = MaxDate;
            Selector.StartDate = StartDate;
            Selector.EndDate = EndDate;
            Selector.InitialiseCalendars();
        }
    }
}
