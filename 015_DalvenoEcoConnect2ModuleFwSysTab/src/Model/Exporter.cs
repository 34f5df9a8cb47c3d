/*
 * Writes table models to a spreadsheet file, choosing the writer by file extension. Each Export
 * overload stores the target name and dispatches on a case-insensitive .xls or .csv suffix; any
 * other suffix writes nothing. The Excel paths build one worksheet named "Export data" with a
 * header row, then the data of one or more tables stacked below it, then optional padding, and
 * save it to Filename. The row cursor and the validity-time column index are instance state shared
 * by the header and data writers, so the header must be written first on the same instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using ExcelLibrary.SpreadSheet;

#pragma warning disable CS8600, CS1573, CS8597, CS8602, CS8604, CS0108

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

public partial class Exporter
{
    public string Filename { get; set; }
    private Workbook _workbook;
    /// <summary>
    /// Next worksheet row to write. It starts at 0 for a new Exporter and is only ever advanced,
    /// never reset, so a second export on the same instance starts below the rows of the first.
    /// </summary>
    private int _currentRow;
    /// <summary>
    /// Data column holding the UTC validity time in hourly tables. WriteHourlyTableHeader sets it
    /// and AppendTableData reads it; while it is -1 no column matches, so no time conversion
    /// happens.
    /// </summary>
    private int _validityTimeColumnIndex = -1;

    public void Export(string filename, GroupedTableProductModel model)
    {
        Filename = filename;
        if (filename.ToLower().EndsWith(".xls"))
        {
            ExportGroupedTableExcel(model);
        }
        else if (filename.ToLower().EndsWith(".csv"))
        {
            ExportGroupedTableCsv(model);
        }
    }

    public void Export(string filename, SummaryTableModel model)
    {
        Filename = filename;
        if (filename.ToLower().EndsWith(".xls"))
        {
            ExportSummaryTableExcel(model);
        }
        else if (filename.ToLower().EndsWith(".csv"))
        {
            ExportSummaryTableCsv(model);
        }
    }

    internal void Export(string filename, GroupedTableHourlyHistoryModel model)
    {
        Filename = filename;
        if (filename.ToLower().EndsWith(".xls"))
        {
            ExportHourHistoryTableExcel(model);
        }
        else if (filename.ToLower().EndsWith(".csv"))
        {
            ExportSummaryTableCsv(model);
        }
    }

    private void ExportHourHistoryTableExcel(GroupedTableHourlyHistoryModel model)
    {
        // A model whose load never produced a table writes no file.
        if (model.TableModel == null) return;

        _workbook = new Workbook();
        var worksheet = new Worksheet("Export data");
        WriteHourlyTableHeader(model.TableModel, worksheet);
        AppendTableData(model.TableModel, worksheet, true);
        PadSheet(worksheet);
        _workbook.Worksheets.Add(worksheet);
        _workbook.Save(Filename);
    }

    private void ExportGroupedTableExcel(GroupedTableProductModel model)
    {
        if (model.TableModels.Count < 1) return;

        _workbook = new Workbook();

        // Append each sub-table in turn to the same worksheet
        var worksheet = new Worksheet("Export data");
        // Column headers come from the first table only, so later tables are written under the
        // first table's headers; each AppendTableData call moves _currentRow below the rows it
        // wrote.
        WriteTableHeader(model.TableModels[0], worksheet);
        foreach (var summaryTableModel in model.TableModels)
        {
            AppendTableData(summaryTableModel, worksheet);
        }
        PadSheet(worksheet);
        _workbook.Worksheets.Add(worksheet);
        _workbook.Save(Filename);
    }

    private void ExportSummaryTableExcel(SummaryTableModel model)
    {
        _workbook = new Workbook();

        var worksheet = new Worksheet("Export data");
        WriteTableHeader(model, worksheet);
        AppendTableData(model, worksheet);
        PadSheet(worksheet);
        _workbook.Worksheets.Add(worksheet);
        _workbook.Save(Filename);
    }

    /// <summary>
    /// Fills rows 21 to 149 of columns 12 to 21 with empty cells (129 by 10 = 1290 cells), but only
    /// when the sheet's last used row index is below 20; larger sheets are left unchanged.
    /// </summary>
    private void PadSheet(Worksheet worksheet)
    {
        if (worksheet.Cells.LastRowIndex < 20)
        {
            for (int row = 21; row < 150; row++)
            {
                for (int col = 12; col < 22; col++)
                {
                    worksheet.Cells[row, col] = new Cell("");
                }
            }
        }
    }

    private void WriteTableHeader(SummaryTableModel model, Worksheet worksheet)
    {
        DateTime vt = model.ValidityTime;
        DateTime valTime = vt.ToLocalTime();
        // Non-hourly layout: column 0 holds the validity time, column 1 the caption, and data
        // starts at column 2, matching the offset of 2 in AppendTableData.
        worksheet.Cells[_currentRow, 0] = new Cell("Validity date            ");
        worksheet.Cells[_currentRow, 1] = new Cell("Region             ");
        for (int index = 0; index < model.TableSource.ColumnHeaders.Count(); index++)
        {
            string hdr = model.TableSource.ColumnHeaders[index].Header;
            worksheet.Cells[_currentRow, index + 2] = new Cell(hdr);
        }
        _currentRow++;
    }

    private void WriteHourlyTableHeader(SummaryTableModel model, Worksheet worksheet)
    {
        DateTime vt = model.ValidityTime;
        DateTime valTime = vt.ToLocalTime();
        worksheet.Cells[_currentRow, 0] = new Cell("Region             ");
        for (int index = 0; index < model.TableSource.ColumnHeaders.Count(); index++)
        {
            string hdr = model.TableSource.ColumnHeaders[index].Header;
            // The raw name is shown as "Validity Time" and its position is remembered so
            // AppendTableData converts that column to local time. Data starts at column 1 here,
            // after the caption column.
            if (hdr == "ValidityTimeUTC")
            {
                hdr = "Validity Time";
                _validityTimeColumnIndex = index;
            }
            worksheet.Cells[_currentRow, index + 1] = new Cell(hdr);
        }
        _currentRow++;
    }

    private void AppendTableData(SummaryTableModel model, Worksheet worksheet, bool isHourly = false)
    {
        int maxRow = 0;
        // Must match the header writer used: 1 for the hourly layout, 2 for the validity-date plus
        // caption layout.
        int offset = isHourly ? 1 : 2;
        foreach (var dataCell in model.TableSource.Cells)
        {
            maxRow = Math.Max(dataCell.RowIndex, maxRow);
            dynamic v = null;
            switch (dataCell.CellType)
            {
                case EcoConnectProductSvc.Models.DataCellType.Blank:
                    v = " ";
                    break;
                case EcoConnectProductSvc.Models.DataCellType.String:
                    if (isHourly && dataCell.ColumnIndex == _validityTimeColumnIndex)
                    {
                        DateTime dt = Convert.ToDateTime(dataCell.Value);
                        dt = dt.ToLocalTime();
                        v = dt.ToString(CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        v = dataCell.Value.ToString(CultureInfo.CurrentCulture);
                    }
                    break;
                // Int cells are parsed to double so they land as numbers, not text; cell types not
                // listed leave v null.
                case EcoConnectProductSvc.Models.DataCellType.Int:
                    v = double.Parse(dataCell.Value);
                    break;
            }
            worksheet.Cells[_currentRow + dataCell.RowIndex, dataCell.ColumnIndex + offset] = new Cell(v);
        }

        DateTime ValidityTime = model.ValidityTime;
        DateTime valTime = ValidityTime.ToLocalTime();
        // Every row from 0 to maxRow gets the labels, even rows with no data cells. A table with
        // no cells still gets one labelled row, because maxRow starts at 0.
        for (int x = 0; x <= maxRow; x++)
        {
            if (isHourly)
            {
                worksheet.Cells[_currentRow + x, 0] = new Cell(model.Caption);
            }
            else
            {
                worksheet.Cells[_currentRow + x, 0] = new Cell(valTime.ToString(CultureInfo.CurrentCulture));
                worksheet.Cells[_currentRow + x, 1] = new Cell(model.Caption);
            }
        }
        // Example: _currentRow 1 and row indices 0 to 3 fill sheet rows 1 to 4, so the next table
        // starts at row 5.
        _currentRow += maxRow + 1;
    }
}
