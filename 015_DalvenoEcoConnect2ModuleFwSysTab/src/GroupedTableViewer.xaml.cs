/*
 * Shows one summary table: its caption, its validity date (observed tables only) and its rows. A
 * picked row is handed out as the row id the server knows it by.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer
{
    public partial class GroupedTableViewer : UserControl
    {
        public GroupedTableViewer()
        {
            InitializeComponent();
        }

        public bool IsForecast
        {
            get => DateBlock.Visibility != Visibility.Visible;
            set => DateBlock.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        public SummaryTableModel Model
        {
            get => DataContext as SummaryTableModel;
            set => DataContext = value;
        }

        public event EventHandler<long> RowSelected;

        public void Reset()
        {
            Model = null;
        }

        void OnRowSelected(object sender, SelectionChangedEventArgs e)
        {
            if (TableGrid.SelectedIndex < 0 || Model?.TableSource == null)
                return;

            // The table's rows stand in the order their row index first appears among the cells.
            var rowId = Model.TableSource.Cells.Select(c => c.RowIndex).Distinct().ElementAt(TableGrid.SelectedIndex);
            RowSelected?.Invoke(this, rowId);
        }
    }

    public class HourlyHistoryViewer : GroupedTableViewer
    {
    }
}
