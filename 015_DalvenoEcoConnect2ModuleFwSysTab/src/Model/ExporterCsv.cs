/*
 * The CSV half of Exporter: the same layout as the .xls export (a header row, then one line per
 * table row led by the validity date and region, or by the region alone for an hourly history),
 * written as comma-separated text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EcoConnectProductSvc.Models;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

public partial class Exporter
{
    /// <summary>
    /// Writes every table under a single header built from the first table, so all tables are
    /// expected to share its columns. When there are no tables, no file is written.
    /// </summary>
    private void ExportGroupedTableCsv(GroupedTableProductModel model)
    {
        if (model.TableModels.Count < 1) return;

        var lines = new List<string> { CsvHeader(model.TableModels[0], false) };
        foreach (var summaryTableModel in model.TableModels)
        {
            lines.AddRange(CsvRows(summaryTableModel, false));
        }
        File.WriteAllLines(Filename, lines);
    }

    private void ExportSummaryTableCsv(SummaryTableModel model)
    {
        var lines = new List<string> { CsvHeader(model, false) };
        lines.AddRange(CsvRows(model, false));
        File.WriteAllLines(Filename, lines);
    }

    /// <summary>
    /// Exports an hourly history using the hourly layout. If the history has no table model,
    /// nothing is written.
    /// </summary>
    private void ExportSummaryTableCsv(GroupedTableHourlyHistoryModel model)
    {
        if (model.TableModel == null) return;

        var lines = new List<string> { CsvHeader(model.TableModel, true) };
        lines.AddRange(CsvRows(model.TableModel, true));
        File.WriteAllLines(Filename, lines);
    }

    /// <summary>
    /// For hourly tables, the ValidityTimeUTC column is renamed and its index is stored in
    /// _validityTimeColumnIndex for CsvRows to use. The header must therefore be built before the
    /// rows.
    /// </summary>
    private string CsvHeader(SummaryTableModel model, bool isHourly)
    {
        var fields = isHourly ? new List<string> { "Region" } : new List<string> { "Validity date", "Region" };
        for (int index = 0; index < model.TableSource.ColumnHeaders.Count; index++)
        {
            string hdr = model.TableSource.ColumnHeaders[index].Header;
            if (isHourly && hdr == "ValidityTimeUTC")
            {
                hdr = "Validity Time";
                _validityTimeColumnIndex = index;
            }
            fields.Add(hdr);
        }
        return CsvLine(fields);
    }

    private IEnumerable<string> CsvRows(SummaryTableModel model, bool isHourly)
    {
        // Every line starts with the table caption. Non-hourly tables also put the table's
        // validity time first, converted to local time and formatted in the current culture.
        var lead = isHourly
            ? new[] { model.Caption }
            : new[] { model.ValidityTime.ToLocalTime().ToString(CultureInfo.CurrentCulture), model.Caption };
        // Cells are grouped by row index and the rows are written in ascending index order. A
        // column with no cell in a row stays null, and string.Join writes a null as an empty
        // field.
        foreach (var row in model.TableSource.Cells.GroupBy(c => c.RowIndex).OrderBy(r => r.Key))
        {
            var values = new string[model.TableSource.ColumnHeaders.Count];
            foreach (var dataCell in row)
            {
                // In hourly tables, string cells in the validity column are parsed as date-times
                // and shown in local time. Other string and number cells keep their text, and
                // every other cell type is written as empty.
                values[dataCell.ColumnIndex] = dataCell.CellType switch
                {
                    DataCellType.String when isHourly && dataCell.ColumnIndex == _validityTimeColumnIndex =>
                        Convert.ToDateTime(dataCell.Value).ToLocalTime().ToString(CultureInfo.CurrentCulture),
                    DataCellType.String or DataCellType.Number => dataCell.Value,
                    _ => ""
                };
            }
            yield return CsvLine(lead.Concat(values));
        }
    }

    private static string CsvLine(IEnumerable<string> fields)
    {
        // A field containing a comma, quote, CR or LF is wrapped in quotes, with inner quotes
        // doubled. For example, 12" pipe becomes "12"" pipe", while plain fields and nulls pass
        // through unchanged.
        return string.Join(",", fields.Select(f => f == null || f.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0
            ? f
            : "\"" + f.Replace("\"", "\"\"") + "\""));
    }
}
