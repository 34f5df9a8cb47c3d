/*
 * Builds product 5's observed table at Day plus eleven hours into a SummaryTableModel and checks
 * its column names and cells. It also checks per-column number formatting on a hand-built
 * DataTableSet. Finally it exports the built model to xls and csv and reads both files back.
 * ObservedTable is the shared setup for the first and last tests.
 */
using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using NPOI.HSSF.UserModel;
using Xunit;

namespace EcoConnect.Tests.Tables;

[Collection(MintakaServerCollection.Name)]
public class GroupedTableTests
{
    /// <summary>
    /// Used both as the time asked of the service and as the validity time given to the model.
    /// </summary>
    private static DateTime Eleven => MintakaServerFixture.Day.AddHours(11);

    public GroupedTableTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectProductGroupTableService>();
    }

    private static async Task<SummaryTableModel> ObservedTable()
    {
        var source = (await EcoConnectProductGroupTableService.GetGroupedObservedProduct(5, Eleven)).Tables[0];
        var model = new SummaryTableModel { Caption = source.GroupHeader, ValidityTime = Eleven, TableSource = source };
        model.BuildTable();
        return model;
    }

    [Fact]
    public async Task SummaryTable_IsBuiltFromTheGroupedTableRows()
    {
        var model = await ObservedTable();

        Assert.Equal(new[] { "Temp", "Danger", "Note" }, model.Table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
        // A row without a danger class shows " - " in the Danger column and an empty note.
        Assert.Equal(new object[] { "19", " - ", "" }, model.Table.Rows[1].ItemArray);
        Assert.Equal("dry", model.Table.Rows[0][2]);
    }

    // Columns 1-3 are danger classes, 12 a direction, 7/9/10/14 one decimal, the rest whole numbers.
    [Fact]
    public void SummaryTable_FormatsNumbersByColumn()
    {
        // One row of fifteen Number cells. Columns 1 to 3 hold "1", "2" and "3", and every other
        // column holds "7.46", so each column's formatting shows on the same input.
        var source = new DataTableSet();
        for (int i = 0; i < 15; i++)
        {
            // Header "GC%" on column 4 is read back below as the column name "GCPC".
            source.ColumnHeaders.Add(new ColumnHeader { Header = i == 4 ? "GC%" : "C" + i, Index = i });
            source.Cells.Add(new DataCell { RowIndex = 0, ColumnIndex = i, CellType = DataCellType.Number, Value = i is >= 1 and <= 3 ? i.ToString() : "7.46" });
        }
        var model = new SummaryTableModel { TableSource = source };

        model.BuildTable();

        var row = model.Table.Rows[0];
        // Worked: "7.46" becomes "7" as a whole number in columns 0 and 4, "007" as a three-digit
        // direction in column 12 and "7.5" with one decimal in column 9. Class values 1, 2 and 3
        // read L, M and H.
        Assert.Equal(new object[] { "7", "L", "M", "H", "7", "007", "7.5" }, new[] { row[0], row[1], row[2], row[3], row["GCPC"], row[12], row[9] });
    }

    [Fact]
    public async Task Exporter_WritesXlsAndCsvThatReadBack()
    {
        var model = await ObservedTable();
        // A fresh temp folder for each run; finally deletes it with its contents even when an
        // assertion fails.
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // The two calls differ only in the file extension, and each file is read back in its
            // own format below.
            new Exporter().Export(Path.Combine(folder, "t.xls"), model);
            new Exporter().Export(Path.Combine(folder, "t.csv"), model);

            using var stream = File.OpenRead(Path.Combine(folder, "t.xls"));
            // In the sheet, row 0 holds the headers and data starts at row 1. Column 0 is the
            // validity date and column 1 the region, ahead of the table's own columns.
            var sheet = new HSSFWorkbook(stream).GetSheet("Export data");
            Assert.Equal("Temp", sheet.GetRow(0).GetCell(2).StringCellValue);
            Assert.Equal("Region A", sheet.GetRow(1).GetCell(1).StringCellValue);
            // The temperature is written as a number, 20.1, not as the table's displayed text.
            Assert.Equal(20.1, sheet.GetRow(1).GetCell(2).NumericCellValue);
            Assert.Equal("dry", sheet.GetRow(1).GetCell(4).StringCellValue);

            var lines = File.ReadAllLines(Path.Combine(folder, "t.csv"));
            // The csv has the sheet's column layout. Danger is written as its class number (2) and
            // a missing class as an empty field, and 19 appears as 19.0. Lines begin with the
            // validity date, so EndsWith skips it.
            Assert.Equal("Validity date,Region,Temp,Danger,Note", lines[0]);
            Assert.EndsWith(",Region A,20.1,2,dry", lines[1]);
            Assert.EndsWith(",Region A,19.0,,", lines[2]);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
