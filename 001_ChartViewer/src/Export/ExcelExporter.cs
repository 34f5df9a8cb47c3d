/*
 * Turns TableData into lines of text and writes them three ways: as cells of an .xls workbook, as
 * comma-separated UTF-8 text, or as tab-separated text on the clipboard. All three share the
 * BuildLines layout, so the properties must be set before any write call; TaskModel supplies the
 * path for both file writers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using ChartViewer.Components.UIForms;
using ChartViewer.DataTable;
using ExcelLibrary.SpreadSheet;

namespace ChartViewer.Export
{
    /// <summary>
    /// Writes a chart's table to an .xls or .csv file, or to the clipboard: a title block (product,
    /// location, forecast model), a header row, then a row per time.
    /// </summary>
    public class ExcelExporter
    {
        public ExportTaskModel TaskModel { get; set; }
        public TableDisplayModel TableData { get; set; }
        public string ForecastModel { get; set; }
        public string ProductName { get; set; }
        public string LocationName { get; set; }

        public void WriteFile()
        {
            var workbook = new Workbook();
            var sheet = new Worksheet("Data");
            var lines = BuildLines();
            for (var row = 0; row < lines.Count; row++)
                for (var col = 0; col < lines[row].Count; col++)
                    sheet.Cells[row, col] = new Cell(lines[row][col] ?? "");
            workbook.Worksheets.Add(sheet);
            workbook.Save(TaskModel.DestFilename);
        }

        public void WriteCsvFile()
        {
            File.WriteAllText(TaskModel.DestFilename, Join(BuildLines(), ",", Quote), Encoding.UTF8);
        }

        public void ToClipboard()
        {
            Clipboard.SetText(Join(BuildLines(), "\t", v => v ?? ""));
        }

        private List<List<string>> BuildLines()
        {
            var lines = new List<List<string>>
            {
                new List<string> { "Product", ProductName },
                new List<string> { "Location", LocationName }
            };
            // The forecast model row appears only when a name is given, so for observation-only
            // tables the header sits one line higher.
            if (!string.IsNullOrEmpty(ForecastModel))
                lines.Add(new List<string> { "Forecast model", ForecastModel });
            lines.Add(new List<string>());

            var header = new List<string> { "Validity Time" };
            if (TableData.HasForecasts)
                header.Add("Analysis Time");
            header.AddRange(TableData.ColumnDefs.Select(c => c.Name));
            lines.Add(header);

            foreach (var row in TableData.OrdedRows())
            {
                var line = new List<string> { row.VTStringVal };
                if (TableData.HasForecasts)
                    line.Add(row.ATStringVal);
                // Values follow ColumnDefs order, as the header does, and are read from each row's
                // Columns by index, keeping every value under its heading.
                line.AddRange(TableData.ColumnDefs.Select(c => row.Columns[c.Index]));
                lines.Add(line);
            }
            return lines;
        }

        private static string Join(List<List<string>> lines, string separator, System.Func<string, string> format)
        {
            return string.Join("\r\n", lines.Select(l => string.Join(separator, l.Select(format))));
        }

        private static string Quote(string value)
        {
            value ??= "";
            // Only values with a comma, quote or line break are quoted, with inner quotes doubled:
            // a,"b" becomes "a,""b"""; other values pass through unchanged.
            return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
