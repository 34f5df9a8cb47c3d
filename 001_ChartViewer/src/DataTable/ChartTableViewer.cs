/*
 * Builds the chart's table model and shows it in a read-only grid. RefreshView picks the table
 * kind through BuildTable, then clears and rebuilds every grid column and binds the ordered rows.
 */
using System.Windows.Controls;
using System.Windows.Data;
using ChartViewer.Model;

namespace ChartViewer.DataTable
{
    /// <summary>
    /// Shows the chart's data as a table: a row per validity (and analysis) time, a column per source.
    /// </summary>
    public class ChartTableViewer : UserControl
    {
        private readonly DataGrid _grid = new DataGrid
        {
            AutoGenerateColumns = false,
            IsReadOnly = true,
            CanUserAddRows = false
        };

        public ChartTableViewer()
        {
            Content = _grid;
        }

        public ChartVisualModel Model { get; set; }

        public TableDisplayModel Table { get; private set; }

        public void RefreshView()
        {
            // With no model, the grid and Table keep whatever they showed before.
            if (Model == null)
                return;
            Table = BuildTable(Model);
            _grid.Columns.Clear();
            _grid.Columns.Add(new DataGridTextColumn { Header = "Validity Time", Binding = new Binding(nameof(DisplayRow.VTStringVal)) });
            if (Table.HasForecasts)
                _grid.Columns.Add(new DataGridTextColumn { Header = "Analysis Time", Binding = new Binding(nameof(DisplayRow.ATStringVal)) });
            // Each value column binds to one slot of the row's Columns array, so column.Index must
            // lie within the array size every DisplayRow was created with.
            foreach (var column in Table.ColumnDefs)
                _grid.Columns.Add(new DataGridTextColumn { Header = column.Name, Binding = new Binding($"Columns[{column.Index}]") });
            _grid.ItemsSource = Table.OrdedRows();
        }

        public static TableDisplayModel BuildTable(ChartVisualModel model)
        {
            // Climatology mode takes precedence over the table definition; only outside it does
            // CreateDefault choose between the default and the custom table.
            if (model.CommonAxis.ClimatologyMode)
                return TableDisplayModel.BuildClimatologyTable(model);
            if (model.ChartDefinition.TableDefinition.CreateDefault)
                return TableDisplayModel.BuildDefaultTable(model);
            return TableDisplayModel.BuildCustomTable(model);
        }
    }
}
