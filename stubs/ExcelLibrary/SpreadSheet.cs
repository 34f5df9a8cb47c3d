// Stand-in for the ExcelLibrary spreadsheet API used by 015's Exporter: cells are collected in memory
// and written as a real .xls (BIFF8) file through NPOI's HSSF workbook on Save.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using NPOI.HSSF.UserModel;

namespace ExcelLibrary.SpreadSheet
{
    public class Workbook
    {
        public Collection<Worksheet> Worksheets { get; } = new Collection<Worksheet>();

        public void Save(string file)
        {
            var workbook = new HSSFWorkbook();
            foreach (var worksheet in Worksheets)
            {
                var sheet = workbook.CreateSheet(worksheet.Name);
                foreach (var entry in worksheet.Cells.Entries)
                {
                    var row = sheet.GetRow(entry.Key.Row) ?? sheet.CreateRow(entry.Key.Row);
                    var cell = row.CreateCell(entry.Key.Col);
                    // Only a double becomes a numeric cell; an int or decimal is written as text,
                    // so 5 becomes the string "5".
                    if (entry.Value.Value is double number)
                    {
                        cell.SetCellValue(number);
                    }
                    else if (entry.Value.Value != null)
                    {
                        cell.SetCellValue(Convert.ToString(entry.Value.Value));
                    }
                }
            }
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
        }
    }

    public class Worksheet
    {
        public Worksheet(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public CellCollection Cells { get; } = new CellCollection();
    }

    public class CellCollection
    {
        internal SortedDictionary<(int Row, int Col), Cell> Entries { get; } = new SortedDictionary<(int Row, int Col), Cell>();

        public int LastRowIndex { get; private set; } = -1;

        public Cell this[int row, int col]
        {
            set
            {
                Entries[(row, col)] = value;
                LastRowIndex = Math.Max(LastRowIndex, row);
            }
        }
    }

    public class Cell
    {
        public Cell(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
