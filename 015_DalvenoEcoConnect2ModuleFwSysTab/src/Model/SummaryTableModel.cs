/*
 * Turns a DataTableSet's headers and cells into a read-only, all-string DataTable stored in Table.
 * BuildHourlyHistory and BuildTable run the same steps, except that BuildTable also returns early
 * when Cells is null. Each header becomes one string column, and cells are grouped into rows by
 * RowIndex through ProcessCell. Number cells are formatted per column by FormatNumeric. Errors are
 * caught, and whatever table was built up to that point is still assigned.
 */
using EcoConnectProductSvc.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model
{
	public class SummaryTableModel
	{
		public DataTable Table { get; set; }
		public string Caption { get; set; }
		public DateTime ValidityTime { get; set; }

		public string ValidityDateAsLocalString { get { return ValidityTime.ToString("dddd dd MMMM yyyy"); } }

		/// <summary>
		/// Index 0 maps to an empty string and 1 to 5 map to letters; FormatNumeric truncates the
		/// value first, so 2.7 becomes 2 and gives "M". An index outside 0 to 5 throws, and
		/// ProcessCell catches it, leaving that cell null.
		/// </summary>
		static string[] lmhve = { "", "L", "M", "H", "V", "E" };

        /// <summary>
        /// These column indexes are shown with one decimal place; other unlisted columns are
        /// rounded to whole numbers.
        /// </summary>
        private int[] floatPointCols = new int[] { 7,9,10,14 }; 

		public DataTableSet TableSource { get; set; }

		#region logic for hourlyHistory table 
		internal void BuildHourlyHistory()
		{
			if (TableSource == null) { return; }

			var t = new DataTable(); //actual datatable
			try
			{
				foreach (var header in TableSource.ColumnHeaders)
				{
					var col = new DataColumn();
					var h = header.Header;
					// The rename applies to both Caption and ColumnName.
					if (h.Equals("GC%"))
						h = "GCPC";
					col.Caption = h;
					col.ColumnName = h;
					col.DataType = typeof(string);
					col.ReadOnly = true;
					t.Columns.Add(col);
				}
				var colCount = TableSource.ColumnHeaders.Count;

				// Rows are keyed by RowIndex and added in the dictionary's enumeration order, not
				// sorted by index.
				var rows = new Dictionary<int, string[]>();
				foreach (var c in TableSource.Cells)
				{
					ProcessCell(c, rows, colCount);
				}

				foreach (var r in rows.Values.ToArray())
				{
					t.Rows.Add(r);
				}

			}
			catch (Exception ex)
			{
				var s = ex.Message;
			}
			// This runs even after an exception, so Table may be partial or have no rows.
			Table = t;

		}
		#endregion
		#region logic for table control


		internal void BuildTable()
		{
			if (TableSource?.Cells == null) { return; }

			var t = new DataTable(); //actual datatable
			try
			{
				foreach (var header in TableSource.ColumnHeaders)
				{
					var col = new DataColumn();
					var h = header.Header;
					if (h.Equals("GC%"))
						h = "GCPC";
					col.Caption = h;
					col.ColumnName = h;
					col.DataType = typeof(string);
					col.ReadOnly = true;
					t.Columns.Add(col);
				}
				var colCount = TableSource.ColumnHeaders.Count;

				var rows = new Dictionary<int, string[]>();
				foreach (var c in TableSource.Cells)
				{
					ProcessCell(c, rows, colCount);
				}

				foreach (var r in rows.Values.ToArray())
				{
					t.Rows.Add(r);
				}

			}
			catch (Exception ex)
			{
				var s = ex.Message;
			}
			Table = t;
		}

		private void ProcessCell(DataCell cell, Dictionary<int, string[]> rows, int colCount)
		{
			try
			{
				// A new row starts as colCount nulls, so columns with no cell stay null.
				if (!rows.ContainsKey(cell.RowIndex))
				{
					rows.Add(cell.RowIndex, new string[colCount]);
				}
				var row = rows[cell.RowIndex];
				switch (cell.CellType)
				{
					case DataCellType.Empty:
						row[cell.ColumnIndex] = " - ";
						break;
					case DataCellType.String:
						row[cell.ColumnIndex] = cell.Value;
						break;
					case DataCellType.Number:
						// double.Parse uses the current culture; if parsing fails, the cell stays
						// null and later cells are still processed.
						var s = FormatNumeric(double.Parse(cell.Value), cell.ColumnIndex);
						row[cell.ColumnIndex] = s;
						break;

				}
			}
			catch (Exception ex)
			{
				var s = ex.Message;
			}
		}
		private string FormatNumeric(double value, int col)
		{
			// Columns 1 to 3 hold level codes that are looked up in lmhve.
			if (col == 1 || col == 2 || col == 3)
			{
				int v = (int)value;
				return lmhve[v];
			}
			// The "000" format pads and rounds, so 7 gives "007" and 12.6 gives "013".
			if (col == 12)
			{
				return $"{value:000}";
			}
			//Round off the rest
			if (floatPointCols.Contains(col))
			{
				return $"{value:N1}";
			}
			else
			{
				// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
				int v = (int)Math.Round(value);
				return v.ToString();
			}
		}
		#endregion
	}
}
