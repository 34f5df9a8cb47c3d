/*
 * Product viewer of the hourly grouped summary tables. Picking a station's row shows that row's
 * hourly history in place of the tables; "Back to region" (ReloadData) returns to the tables.
 */
using System;
using System.Threading.Tasks;
using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer
{
    /// <summary>
    /// Adds a history mode on top of the grouped tables. Picking a row swaps the tables for that
    /// row's hourly history, and a reload while the history is shown reloads the history instead of
    /// the tables.
    /// </summary>
    public class GroupedHourlySummaryTableLoader : GroupedSummaryTableLoader
    {
        private GroupedHourlyHistoryListViewer _historyViewer;
        /// <summary>
        /// Row id of the last picked row. BeginLoadHistory reads this field, so it must be set
        /// before each call.
        /// </summary>
        private long _rowId;

        protected override GroupedTableViewer CreateTableViewer(SummaryTableModel table)
        {
            var viewer = base.CreateTableViewer(table);
            // Every table viewer the base class builds reports its picked row here. The history
            // then opens at the product model's current ValidityTime.
            viewer.RowSelected += (sender, rowId) =>
            {
                _rowId = rowId;
                BeginLoadHistory(Model.ValidityTime);
            };
            return viewer;
        }

        public void BeginLoadHistory(DateTime validityTime)
        {
            var history = new GroupedTableHourlyHistoryModel
            {
                ProductId = Model.ProductId,
                RowId = _rowId,
                ValidityTime = validityTime
            };
            _historyViewer = new GroupedHourlyHistoryListViewer
            {
                Model = history,
                WaitLoader = this,
                RefreshLink = this
            };
            // The handler is attached before the load is started, so the load's completion reaches
            // OnHistoryLoaded.
            history.LoadComplete += OnHistoryLoaded;
            ShowView(_historyViewer);
            history.LoadAsync();
        }

        void OnHistoryLoaded(object sender, EventArgs e)
        {
            var history = (GroupedTableHourlyHistoryModel)sender;
            history.LoadComplete -= OnHistoryLoaded;
            // A history whose viewer has since been replaced by a newer pick or reload, or cleared
            // by Cleanup, is ignored. This stops a slower earlier load from filling the current
            // view.
            if (_historyViewer?.Model != history)
                return;

            _historyViewer.AddDivider(history.TableModel.Caption);
            _historyViewer.AddTableItem(new HourlyHistoryViewer { Model = history.TableModel });
        }

        protected override void Cleanup()
        {
            // With the viewer cleared, Reload falls back to reloading the tables, and any history
            // still loading is ignored when it completes.
            _historyViewer = null;
            base.Cleanup();
        }

        public override async Task Reload()
        {
            if (_historyViewer == null)
            {
                await base.Reload();
                return;
            }

            // Rebuilds the history viewer for the same row at the validity time it was showing.
            // The tables are not reloaded.
            BeginLoadHistory(_historyViewer.Model.ValidityTime);
        }
    }
}
