/*
 * Describes one table column: slot index, header text, source data and an optional custom
 * definition.
 */
using System;
using ChartViewer.Components;
using EcChartDefinition.Table;

namespace ChartViewer.DataTable;

public class ColumnBuildDef
{
	public int Index { get; set; }

	public string? Name { get; set; }

	public IDataSource? DataSource { get; set; }

	public TableColDef? CustomDef { get; set; }
}
