/*
 * Builds a text table from a chart's data sources, with one column per source or per configured
 * column definition and one row per timestamp. Each static Build method first calls Initialise,
 * which copies settings from the chart model and builds the column definitions. It then fills rows
 * either from forecast and observation series or from climatology series, and finally turns the
 * row timestamps into strings. All merge methods share _allRows: forecast rows are keyed by
 * validity and analysis time, observations write into every row with their validity time, and
 * climatology rows are keyed by a normalised validity time. Values are converted to a display
 * unit, formatted, and optionally shown as a running total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ChartViewer.Components;
using ChartViewer.Model;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Conversion;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;

namespace ChartViewer.DataTable;

public class TableDisplayModel
{
	/// <summary>
	/// Rows are kept in insertion order; OrdedRows sorts a copy.
	/// </summary>
	private readonly List<DisplayRow> _allRows = new List<DisplayRow>();

	/// <summary>
	/// Null until Initialise runs, and most members dereference it (directly or through TableDef)
	/// without a check, so Initialise must come first.
	/// </summary>
	private ChartVisualModel? _model;

	/// <summary>
	/// Set only by InitialiseClimoData, so FormatClimoTime sees false for both flags in
	/// non-climatology tables.
	/// </summary>
	private bool _ignoreYear;

	private bool _ignoreMonth;

	public List<ColumnBuildDef> ColumnDefs { get; set; } = new List<ColumnBuildDef>();

	public int ColCount { get; set; }

	public bool ShowAllSeries { get; set; }

	public bool HasForecasts { get; set; }

	public DateTime StartTime { get; set; }

	public DateTime EndTime { get; set; }

	protected EcChartDefinition.Table.TableDefinition? TableDef => _model?.ChartDefinition?.TableDefinition;

	/// <summary>
	/// Adds one column to the data columns, or two when any forecast source exists.
	/// </summary>
	public int TotalColumns
	{
		get
		{
			if (!HasForecasts)
			{
				return ColumnDefs.Count + 1;
			}
			return ColumnDefs.Count + 2;
		}
	}

	protected void Initialise(ChartVisualModel model)
	{
		ColumnDefs.Clear();
		_allRows.Clear();
		// Every DisplayRow is created with this many slots, and ColumnBuildDef.Index selects the
		// slot written.
		ColCount = model.DataSourcesManager.DataSources.Count;
		ShowAllSeries = model.ToolsViewModel.ShowAllDataSeries;
		HasForecasts = model.DataSourcesManager.DataSources.Any((ChartViewer.Components.IDataSource p) => p.DataSourceType == ChartViewer.Components.DataSourceType.Forecast);
		StartTime = model.CommonAxis.MinDateLocal;
		EndTime = model.CommonAxis.MaxDateLocal;
		_model = model;
		BuildColumnDefs();
	}

	private void BuildColumnDefs()
	{
		// Default mode makes one column per non-derived source, numbered without gaps, with the
		// unit symbol appended directly, e.g. "Temp" plus symbol "X" gives "Temp(X)".
		if (TableDef.CreateDefault)
		{
			int num = 0;
			foreach (ChartViewer.Components.IDataSource dataSource in _model.DataSourcesManager.DataSources)
			{
				if (dataSource.DataSourceType != ChartViewer.Components.DataSourceType.Derived)
				{
					IUnit defaultUnit = GetDefaultUnit(dataSource);
					string symbol = defaultUnit.Symbol;
					string text = (string.IsNullOrEmpty(symbol) ? "" : ("(" + symbol + ")"));
					ColumnBuildDef item = new ColumnBuildDef
					{
						Index = num++,
						Name = dataSource.ShortName + text,
						CustomDef = null,
						DataSource = dataSource
					};
					ColumnDefs.Add(item);
				}
			}
			return;
		}
		// Custom mode makes one column per TableColDef in order; a column whose key finds no
		// source matches nothing in the merges and stays empty.
		int num2 = 0;
		foreach (EcChartDefinition.Table.TableColDef tableColDef in TableDef.TableColDefs)
		{
			string text2 = tableColDef.ColumnHeader;
			if (tableColDef.ShowUnitsInHeader)
			{
				// If no unit matches the XML name, the header ends in " ()".
				text2 = text2 + " (" + UnitHelper.FindUnitByXmlName(tableColDef.DisplayUnit)?.Symbol + ")";
			}
			ColumnBuildDef item2 = new ColumnBuildDef
			{
				Index = num2++,
				Name = text2,
				CustomDef = tableColDef,
				DataSource = _model.DataSourcesManager.FindByKey(tableColDef.DataSourceKey)
			};
			ColumnDefs.Add(item2);
		}
	}

	public void ProcessConventionalData()
	{
		DateRange dateRange = new DateRange(StartTime, EndTime);
		IEnumerable<ChartViewer.Components.IDataSource> enumerable = _model.DataSourcesManager.DataSources.Where((ChartViewer.Components.IDataSource p) => p.DataSourceType.Equals(ChartViewer.Components.DataSourceType.Forecast));
		IEnumerable<ChartViewer.Components.IDataSource> enumerable2 = _model.DataSourcesManager.DataSources.Where((ChartViewer.Components.IDataSource p) => p.DataSourceType.Equals(ChartViewer.Components.DataSourceType.Observation));
		// Forecasts are merged before observations so observation values land in the forecast rows
		// that already exist at the same validity time, instead of all going into new rows.
		ProcessConventionalDataSources(enumerable, dateRange);
		ProcessConventionalDataSources(enumerable2, dateRange);
		StringifyTimestamps();
	}

	private void ProcessConventionalDataSources(IEnumerable<ChartViewer.Components.IDataSource> dataSources, DateRange dateRange)
	{
		foreach (ChartViewer.Components.IDataSource source in dataSources)
		{
			// Sources without a column, such as derived sources in default mode, are skipped.
			ColumnBuildDef columnBuildDef = ColumnDefs.FirstOrDefault((ColumnBuildDef p) => p.DataSource == source);
			if (columnBuildDef == null)
			{
				continue;
			}
			if (_model.ToolsViewModel.ShowAllDataSeries)
			{
				foreach (TupleSeries item in source.GetAllDataSeriesForExtent(dateRange))
				{
					if (item.IsForecast)
					{
						MergeForecastTupleSeries(source, item, columnBuildDef);
					}
					else
					{
						MergeObsTupleSeries(source, item, columnBuildDef);
					}
				}
				continue;
			}
			TupleSeries primaryDataSeries = source.GetPrimaryDataSeries(dateRange);
			// Once set, this stays true; it also becomes true when the primary series holds tuples
			// from more than one analysis time, e.g. runs at 00:00 and 06:00 give two distinct
			// times.
			ShowAllSeries = ShowAllSeries | primaryDataSeries.Tuples.Select((ChartViewer.Components.Tuple t) => t.AnalysisTime).Distinct().Count() > 1;
			if (primaryDataSeries.IsForecast)
			{
				MergeForecastTupleSeries(source, primaryDataSeries, columnBuildDef);
			}
			else
			{
				MergeObsTupleSeries(source, primaryDataSeries, columnBuildDef);
			}
		}
	}

	private void MergeForecastTupleSeries(ChartViewer.Components.IDataSource source, TupleSeries series, ColumnBuildDef? colDef)
	{
		UnitConverter conversionUnit = GetConversionUnit(source, colDef);
		string format = "0.00";
		if (!string.IsNullOrWhiteSpace(colDef?.CustomDef?.ValueFormat))
		{
			format = colDef!.CustomDef.ValueFormat;
		}
		double num = 0.0;
		bool flag = colDef?.CustomDef != null && colDef!.CustomDef.IsAccumulating;
		foreach (ChartViewer.Components.Tuple tuple in series.Tuples)
		{
			// A tuple's own analysis time wins, and the series' analysis time is used when it has
			// none; unlike observations, forecast tuples are not filtered to StartTime..EndTime.
			DisplayRow displayRow = _allRows.FirstOrDefault((DisplayRow p) => p.ValidityTime.Equals(tuple.ValidityTime) && p.AnalysisTime.Equals(tuple.AnalysisTime ?? series.AnalysisTime));
			if (displayRow == null)
			{
				displayRow = new DisplayRow(ColCount)
				{
					AnalysisTime = (tuple.AnalysisTime ?? series.AnalysisTime),
					ValidityTime = tuple.ValidityTime
				};
				_allRows.Add(displayRow);
			}
			double num2 = conversionUnit.Convert(tuple.Value);
			// The total restarts at zero for each series, so accumulating values 1, 2, 3 show as
			// "1.00", "3.00", "6.00".
			if (flag)
			{
				num += num2;
			}
			else
			{
				num = num2;
			}
			string text = num.ToString(format);
			if (colDef != null)
			{
				displayRow.Columns[colDef.Index] = text;
			}
		}
	}

	private void MergeObsTupleSeries(ChartViewer.Components.IDataSource source, TupleSeries series, ColumnBuildDef colDef)
	{
		UnitConverter conversionUnit = GetConversionUnit(source, colDef);
		string format = "0.00";
		if (!string.IsNullOrWhiteSpace(colDef?.CustomDef?.ValueFormat))
		{
			format = colDef!.CustomDef.ValueFormat;
		}
		double num = 0.0;
		bool isAccumulating = colDef?.CustomDef != null && colDef!.CustomDef.IsAccumulating;
		// Only tuples inside the inclusive start–end window are shown, and only they feed the
		// running total.
		foreach (ChartViewer.Components.Tuple item in series.Tuples.Where((ChartViewer.Components.Tuple t) => t.ValidityTime >= StartTime && t.ValidityTime <= EndTime))
		{
			double valueOut = conversionUnit.Convert(item.Value);
			if (isAccumulating)
			{
				num += valueOut;
			}
			else
			{
				num = valueOut;
			}
			string valueString = num.ToString(format);
			// Every row at this validity time gets the value whatever its analysis time, so each
			// forecast run row shows the observation alongside.
			IEnumerable<DisplayRow> enumerable = _allRows.Where((DisplayRow p) => p.ValidityTime.Equals(item.ValidityTime)).ToList();
			if (!enumerable.Any())
			{
				DisplayRow displayRow = new DisplayRow(ColCount)
				{
					AnalysisTime = DateTime.MaxValue,
					ValidityTime = item.ValidityTime
				};
				_allRows.Add(displayRow);
				if (colDef != null)
				{
					displayRow.Columns[colDef.Index] = valueString;
				}
				continue;
			}
			foreach (DisplayRow item2 in enumerable)
			{
				if (colDef != null)
				{
					item2.Columns[colDef.Index] = valueString;
				}
			}
		}
	}

	public static TableDisplayModel BuildDefaultTable(ChartVisualModel model)
	{
		TableDisplayModel tableDisplayModel = new TableDisplayModel();
		tableDisplayModel.Initialise(model);
		tableDisplayModel.ProcessConventionalData();
		return tableDisplayModel;
	}

	/// <summary>
	/// Runs the same steps as BuildDefaultTable; which columns appear depends on
	/// TableDef.CreateDefault, not on which factory is called.
	/// </summary>
	public static TableDisplayModel BuildCustomTable(ChartVisualModel model)
	{
		TableDisplayModel tableDisplayModel = new TableDisplayModel();
		tableDisplayModel.Initialise(model);
		tableDisplayModel.ProcessConventionalData();
		return tableDisplayModel;
	}

	public static TableDisplayModel BuildClimatologyTable(ChartVisualModel model)
	{
		TableDisplayModel tableDisplayModel = new TableDisplayModel();
		tableDisplayModel.Initialise(model);
		// Replaces the forecast/observation merge, and also stringifies timestamps itself.
		tableDisplayModel.InitialiseClimoData();
		return tableDisplayModel;
	}

	/// <summary>
	/// From the column build def, gets the specified unit conversion for this column
	/// </summary>
	private UnitConverter GetConversionUnit(ChartViewer.Components.IDataSource source, ColumnBuildDef colDef)
	{
		IUnit databaseUnitOfMeasure = source.DatabaseUnitOfMeasure;
		IUnit unit = GetDefaultUnit(source);
		// Without a custom display unit, the default unit is used, e.g. a wind speed column
		// converts to kilometres per hour.
		if (!string.IsNullOrWhiteSpace(colDef?.CustomDef?.DisplayUnit))
		{
			unit = UnitHelper.FindUnitByXmlName(colDef.CustomDef.DisplayUnit);
		}
		return databaseUnitOfMeasure.GetConverterTo(unit);
	}

	/// <summary>
	/// Gets the best default unit for a datasource
	/// </summary>
	private IUnit GetDefaultUnit(ChartViewer.Components.IDataSource source)
	{
		IUnit databaseUnitOfMeasure = source.DatabaseUnitOfMeasure;
		IUnit unit = databaseUnitOfMeasure;
		// Temperature and speed quantities map to Celsius or km/h units; any other quantity keeps
		// the database unit, giving an identity conversion.
		if (databaseUnitOfMeasure.Quantity.Equals(Quantities.Temperature))
		{
			unit = SI.TemperatureCelsius;
		}
		else if (databaseUnitOfMeasure.Quantity.Equals(Quantities.TemperatureRange))
		{
			unit = SI.TemperatureRangeCelsius;
		}
		else if (databaseUnitOfMeasure.Quantity.Equals(Quantities.WindSpeed))
		{
			unit = NonSI.WindSpeedKilometresPerHour;
		}
		else if (databaseUnitOfMeasure.Quantity.Equals(Quantities.Speed))
		{
			unit = NonSI.SpeedKilometresPerHour;
		}
		else if (databaseUnitOfMeasure.Quantity.Equals(Quantities.WaterSpeed))
		{
			unit = NonSI.WaterSpeedKilometresPerHour;
		}
		return unit;
	}

	private void StringifyTimestamps()
	{
		foreach (DisplayRow allRow in _allRows)
		{
			// Must run after all merges, since it only formats rows that already exist.
			if (_model.CommonAxis.ClimatologyMode)
			{
				allRow.ATStringVal = "";
				allRow.VTStringVal = FormatClimoTime(allRow.ValidityTime);
			}
			else
			{
				allRow.VTStringVal = allRow.GetFormattedValidityTime(TableDef.TimestampColumnFormat);
				allRow.ATStringVal = allRow.GetFormattedAnalysisTime(TableDef.TimestampColumnFormat);
			}
		}
	}

	public DateTime ToCommonClimoTime(DateTime value)
	{
		// The result is checked against MinValue by MergeClimoTupleSeries, which drops tuples that
		// map to it.
		return _model.CommonAxis.GetClimoTestTime(value);
	}

	public string FormatClimoTime(DateTime value)
	{
		// MaxValue marks an observation-only row and MinValue a climatology row's analysis time,
		// so both print blank.
		if (value.Equals(DateTime.MaxValue))
		{
			return "";
		}
		if (value.Equals(DateTime.MinValue))
		{
			return "";
		}
		if (_ignoreYear && _ignoreMonth)
		{
			// The quoted text is literal, so 5 March 14:30 prints as "05-[month] 14:30".
			return value.ToString("dd-'[month]' HH:mm");
		}
		if (_ignoreYear && !_ignoreMonth)
		{
			// Month names follow the current culture, e.g. "05-Mar 14:30".
			return value.ToString("dd-MMM HH:mm");
		}
		return value.ToString(TableDef.TimestampColumnFormat);
	}

	private void InitialiseClimoData()
	{
		_ignoreYear = _model.CommonAxis.ClimatologyIgnoreYear;
		_ignoreMonth = _model.CommonAxis.ClimatologyIgnoreMonth;
		// Uses the axis scale range, not StartTime and EndTime.
		DateRange dateRange = new DateRange(_model.CommonAxis.ScaleConverterMinimum, _model.CommonAxis.ScaleConverterMaximum);
		foreach (ChartViewer.Components.IDataSource dataSources in _model.DataSourcesManager.DataSources)
		{
			// Each source is wrapped separately so a failure is logged and the remaining sources
			// still fill their columns.
			try
			{
				ColumnBuildDef columnBuildDef = ColumnDefs.FirstOrDefault((ColumnBuildDef p) => p.DataSource == dataSources);
				if (columnBuildDef == null)
				{
					continue;
				}
				TupleSeries primaryDataSeries = dataSources.GetPrimaryDataSeries(dateRange);
				MergeClimoTupleSeries(dataSources, primaryDataSeries, columnBuildDef);
			}
			catch (Exception ex)
			{
				ServiceLocator.Current.GetInstance<ILoggingService>().LogException(ex, "Error to InitialiseClimoData()");
			}
		}
		StringifyTimestamps();
	}

	private void MergeClimoTupleSeries(ChartViewer.Components.IDataSource dataSrc, TupleSeries series, ColumnBuildDef? colDef)
	{
		UnitConverter conversionUnit = GetConversionUnit(dataSrc, colDef);
		string format = "0.00";
		if (!string.IsNullOrWhiteSpace(colDef?.CustomDef?.ValueFormat))
		{
			format = colDef!.CustomDef.ValueFormat;
		}
		double num = 0.0;
		bool flag = colDef?.CustomDef != null && colDef!.CustomDef.IsAccumulating;
		foreach (ChartViewer.Components.Tuple tuple in series.Tuples)
		{
			DateTime dateTime = ToCommonClimoTime(tuple.ValidityTime);
			if (dateTime.Equals(DateTime.MinValue))
			{
				continue;
			}
			// Rows are keyed by the normalised time alone, so tuples from different years that map
			// to the same time share a row, and the later tuple overwrites the earlier value
			// unless the column accumulates.
			DisplayRow displayRow = _allRows.FirstOrDefault((DisplayRow p) => p.ValidityTime.Equals(dateTime));
			if (displayRow == null)
			{
				displayRow = new DisplayRow(ColCount)
				{
					AnalysisTime = DateTime.MinValue,
					ValidityTime = dateTime
				};
				_allRows.Add(displayRow);
			}
			double num2 = conversionUnit.Convert(tuple.Value);
			if (flag)
			{
				num += num2;
			}
			else
			{
				num = num2;
			}
			string text = num.ToString(format);
			if (colDef != null)
			{
				displayRow.Columns[colDef.Index] = text;
			}
		}
	}

	public List<DisplayRow> OrdedRows()
	{
		// Returns a new list sorted by validity time, then analysis time, leaving _allRows
		// untouched.
		return _allRows.OrderBy((DisplayRow p) => p.ValidityTime).ThenBy((DisplayRow p) => p.AnalysisTime).ToList();
	}

	/// <summary>
	/// Dumps the column definitions and sorted rows to debug output; needs Initialise to have run
	/// since TableDef is dereferenced.
	/// </summary>
	public void WriteToDebug()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine("Built column definitions: ");
		foreach (ColumnBuildDef columnDef in ColumnDefs)
		{
			string value = $" [{columnDef.Index}]: {columnDef.Name}, DS={columnDef.DataSource?.DataSourceKey}, CustDef={columnDef.CustomDef}";
			stringBuilder.AppendLine(value);
		}
		foreach (DisplayRow item in OrdedRows())
		{
			StringBuilder stringBuilder2 = new StringBuilder();
			stringBuilder2.Append($"VT={item.GetFormattedValidityTime(TableDef.TimestampColumnFormat)}, AT={item.GetFormattedAnalysisTime(TableDef.TimestampColumnFormat)} : ");
			foreach (string column in item.Columns)
			{
				stringBuilder2.Append(column + " | ");
			}
			stringBuilder.AppendLine(stringBuilder2.ToString());
		}
		System.Diagnostics.Debug.WriteLine(stringBuilder.ToString());
	}
}
