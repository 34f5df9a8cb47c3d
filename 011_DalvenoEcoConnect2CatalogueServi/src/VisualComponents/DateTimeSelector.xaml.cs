/*
 * Forwards each edit of the time combo box's text to the DateTimeSelectorModel held in
 * DataContext, so the model can re-check the typed or picked time.
 */
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.CatalogueService.ViewModel;

namespace Dalveno.EcoConnect2.CatalogueService.VisualComponents
{
    /// <summary>
    /// Interaction logic for DateTimeSelector.xaml
    /// </summary>
    public partial class DateTimeSelector : UserControl
    {
        public DateTimeSelector()
        {
            InitializeComponent();
        }


        private void OnTimeChanged(object sender, RoutedEventArgs e)
        {
            var dataModel = DataContext as DateTimeSelectorModel;
            // No check happens until a DateTimeSelectorModel is the DataContext; any other context
            // is silently ignored.
            if (dataModel == null) return;

            string timeText = TimeCombo.Text;

            dataModel.RevalidateTime(timeText);
        }
    }
}
