/*
 * Tests for ExcelHelperEx import and row insertion, and for ReportHelper's export from templates,
 * run against workbooks the tests build with NPOI. Book writes a one-sheet .xls or .xlsx from row
 * arrays. The import tests read that file back through the different Import overloads. The report
 * tests write a template with Book, pass it to ReportHelper.ExportReport, reopen the output with
 * Read, and compare cell texts, types and styles. TempFolderTests gives each test instance its own
 * folder and deletes it in Dispose, which xUnit calls after each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace DotNet.Framework.Common.Tests {
    /// <summary>
    /// A new folder for each test, removed after it; dir ends with a separator.
    /// </summary>
    public abstract class TempFolderTests : IDisposable {
        /// <summary>
        /// A GUID name keeps the folders of different test instances apart; the trailing "/" lets
        /// callers build paths by plain concatenation, as dir + "a.xml".
        /// </summary>
        protected readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";

        protected TempFolderTests() {
            Directory.CreateDirectory(dir);
        }

        public void Dispose() {
            // The delete is recursive, so files and subfolders a test writes need no separate
            // removal.
            Directory.Delete(dir, true);
        }
    }

    public class ExcelHelperExTests : TempFolderTests {

        /// <summary>
        /// Writes a one-sheet workbook: a string starting with "=" is a formula, other strings are text,
        /// numbers are numeric cells and null leaves the cell out.
        /// </summary>
        internal static string Book(string path, params object[][] rows) {
            // The extension alone picks the format: .xlsx gives an XSSF workbook, and anything
            // else gives an HSSF .xls workbook.
            IWorkbook wb = path.EndsWith(".xlsx") ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            ISheet sheet = wb.CreateSheet("s");
            for(int i = 0; i < rows.Length; i++) {
                // A null row array leaves that sheet row uncreated, giving a missing row; an empty
                // array creates a row with no cells.
                if(rows[i] == null) continue;
                IRow row = sheet.CreateRow(i);
                for(int j = 0; j < rows[i].Length; j++) {
                    object v = rows[i][j];
                    if(v is string s && s.StartsWith("=")) row.CreateCell(j).SetCellFormula(s.Substring(1));
                    else if(v is string t) row.CreateCell(j).SetCellValue(t);
                    else if(v != null) row.CreateCell(j).SetCellValue(Convert.ToDouble(v));
                }
            }
            // The stream is closed before the path is returned, so the code under test can open
            // the finished file.
            using(FileStream fs = File.Create(path)) wb.Write(fs);
            return path;
        }

        [Theory]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void ImportNamesColumnsByTheHeaderRowAndEvaluatesFormulas(string ext) {
            // Row 0 is a title above the table and row 1 is the header, with "Qty" twice. Rows 2
            // and 3 hold the data, with formulas on their own row's Qty (B3 and B4 in Excel's
            // one-based numbering).
            string file = Book(dir + "in" + ext,
                new object[] { "title" },
                new object[] { "Name", "Qty", "Total", "Qty" },
                new object[] { "a", 2, "=B3*3", "x" },
                new object[] { "b", 4, "=B4*3" });
            // Reads sheet 0 with the header taken from row 1 and the data from row 2 on, with no
            // empty check.
            DataTable dt = ExcelHelperEx.Import(file, false, 0, 1, 2);
            Assert.Equal(new[] { "Name", "Qty", "Total" }, dt.Columns.Cast<DataColumn>().Take(3).Select(c => c.ColumnName));
            // The repeated header "Qty" gets a distinct seven-character name that starts with
            // "Qty", since a DataTable cannot hold two columns of one name.
            Assert.StartsWith("Qty", dt.Columns[3].ColumnName);
            Assert.Equal(7, dt.Columns[3].ColumnName.Length);
            Assert.Equal(2, dt.Rows.Count);
            // Every value comes back as a string, and formulas come back as their result: B3*3
            // with Qty 2 gives "6", and B4*3 with Qty 4 gives "12".
            Assert.Equal(new object[] { "a", "2", "6", "x" }, dt.Rows[0].ItemArray);
            Assert.Equal("12", dt.Rows[1]["Total"]);
        }

        [Theory]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void ChkEmptySkipsBlankHeadersAndDropsRowsWithAnEmptyFirstCell(string ext) {
            string file = Book(dir + "in" + ext,
                new object[] { "Name", "", "Qty", "" },
                new object[] { "a", "x", 1 },
                new object[] { "", "y", 2 },
                null,
                new object[0],
                new object[] { "c", "z", 3 });
            // Without the empty check, all four header cells become columns. Four rows come back
            // for the five positions below the header, including the row whose first cell is
            // blank.
            DataTable all = ExcelHelperEx.Import(file, false, 0, 0, 1);
            Assert.Equal(4, all.Columns.Count);
            Assert.Equal(new[] { "a", "", "", "c" }, all.Rows.Cast<DataRow>().Select(r => r[0].ToString()));

            // With the check on, columns with a blank header are dropped and only rows whose first
            // cell has text remain. That leaves "a" and "c", with Qty "1" and "3".
            DataTable kept = ExcelHelperEx.Import(file, true, 0, 0, 1);
            Assert.Equal(new[] { "Name", "Qty" }, kept.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "a", "c" }, kept.Rows.Cast<DataRow>().Select(r => r["Name"]));
            Assert.Equal(new[] { "1", "3" }, kept.Rows.Cast<DataRow>().Select(r => r["Qty"]));
        }

        [Fact]
        public void ImportFromAMarkerReadsTheTableThatStartsThere() {
            string file = Book(dir + "in.xlsx",
                new object[] { "report" },
                new object[] { null, "start", "Qty" },
                new object[] { null, "skip", 0 },
                new object[] { null, "a", 5 });
            // The marker is matched regardless of case, so "START" finds "start". The marker row
            // becomes the header, which names column 1 "start". With 2 as the last argument, the
            // data starts two rows below the marker, so "skip" is passed over.
            DataTable dt = ExcelHelperEx.Import(file, false, 0, "START", 2);
            Assert.Equal("start", dt.Columns[1].ColumnName);
            Assert.Single(dt.Rows);
            Assert.Equal("5", dt.Rows[0]["Qty"]);
            // An unknown or empty marker gives null, not an empty table.
            Assert.Null(ExcelHelperEx.Import(file, false, 0, "missing", 1));
            Assert.Null(ExcelHelperEx.Import(file, false, 0, "", 1));
        }

        [Fact]
        public void ImportOfChosenCellsGivesOneRowForEachPair() {
            string file = Book(dir + "in.xls",
                new object[] { "a", 1.5 },
                new object[] { "b", "=B1*2" });
            // The two arrays are paired by position, as (1,1), (0,0) and (5,0), and each pair
            // gives a row of row index, column index and the cell's text. B1*2 with B1 = 1.5 gives
            // "3", and row 5, which does not exist, gives "".
            DataTable dt = ExcelHelperEx.Import(file, 0, new[] { 1, 0, 5 }, new[] { 1, 0, 0 });
            Assert.Equal(new object[] { 1, 1, "3" }, dt.Rows[0].ItemArray);
            Assert.Equal(new object[] { 0, 0, "a" }, dt.Rows[1].ItemArray);
            Assert.Equal(new object[] { 5, 0, "" }, dt.Rows[2].ItemArray);

            // An empty row array gives no rows even with a column index present, but the table
            // still has its three columns.
            DataTable none = ExcelHelperEx.Import(file, 0, new int[0], new[] { 1 });
            Assert.Empty(none.Rows);
            Assert.Equal(new[] { "rowindex", "columnindex", "value" }, none.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void MyInsertRowMovesRowsDownAndStylesTheNewOnesLikeTheTemplate() {
            var wb = new HSSFWorkbook();
            var sheet = (HSSFSheet)wb.CreateSheet("s");
            for(int i = 0; i < 3; i++) sheet.CreateRow(i).CreateCell(0).SetCellValue("r" + i);
            ICellStyle style = wb.CreateCellStyle();
            style.DataFormat = wb.CreateDataFormat().GetFormat("0.00");
            sheet.GetRow(0).GetCell(0).CellStyle = style;
            sheet.GetRow(0).CreateCell(1).SetCellValue(3.5);

            // Inserts two rows at index 1 with row 0 as the template. Rows r1 and r2 move down to
            // 3 and 4, and each new row gets the template's column-0 style and a numeric cell in
            // column 1.
            ExcelHelperEx.MyInsertRow(sheet, 1, 2, (HSSFRow)sheet.GetRow(0));

            Assert.Equal(4, sheet.LastRowNum);
            Assert.Equal("r1", sheet.GetRow(3).GetCell(0).StringCellValue);
            Assert.Equal("r2", sheet.GetRow(4).GetCell(0).StringCellValue);
            for(int i = 1; i <= 2; i++) {
                Assert.Equal(style.Index, sheet.GetRow(i).GetCell(0).CellStyle.Index);
                Assert.Equal(CellType.Numeric, sheet.GetRow(i).GetCell(1).CellType);
            }

            // An insert position that holds no row, above one that does, gets a row.
            sheet.CreateRow(6);
            // Row 5 is empty with row 6 below it. Inserting one row at 5 moves row 6 to 7 and
            // creates row 5 with the template's style.
            ExcelHelperEx.MyInsertRow(sheet, 5, 1, (HSSFRow)sheet.GetRow(0));
            Assert.Equal(7, sheet.LastRowNum);
            Assert.Equal(style.Index, sheet.GetRow(5).GetCell(0).CellStyle.Index);
        }
    }

    public class ReportHelperTests : TempFolderTests {

        /// <summary>
        /// Builds the "head" table with one row and the "lines" table with n rows, where line i has
        /// product "p"+i, Qty i, Price 1.5·i and its own day.
        /// </summary>
        private static DataSet Data(int lines) {
            var ds = new DataSet();
            DataTable head = ds.Tables.Add("head");
            head.Columns.Add("CustomerName");
            head.Rows.Add("ACME");
            DataTable body = ds.Tables.Add("lines");
            body.Columns.Add("Product");
            body.Columns.Add("Qty", typeof(int));
            body.Columns.Add("Price", typeof(decimal));
            body.Columns.Add("Day", typeof(DateTime));
            for(int i = 1; i <= lines; i++) {
                body.Rows.Add("p" + i, i, 1.5m * i, new DateTime(2026, 1, i));
            }
            return ds;
        }

        private HSSFWorkbook Export(DataSet data, int sheetSize, int rangeSize) {
            // Row 0 holds #...# head fields and aggregates, row 1 holds fixed captions, and row 2
            // holds the $...$ line fields repeated for each data row. "$qty$*$price$" and
            // "$qty$*2" are expressions computed after the fields are filled in.
            string template = ExcelHelperExTests.Book(dir + "t.xls",
                new object[] { "#customer#", "#date#", "#count#", "#sum(qty)#" },
                new object[] { "No", "Product", "Qty", "Price", "Amount", "Double", "Day" },
                new object[] { "$rowindex$", "$product$", "$qty$", "$price$", "$qty$*$price$", "$qty$*2", "$day$" });
            // SheetSize and RangeSize of 0 give a single sheet with no gaps, the case the first
            // test checks.
            var config = new DataConfigOfReport { FileName = "out", SheetSize = sheetSize, RangeSize = rangeSize };
            string result = ReportHelper.ExportReport(data, "order", new Dictionary<string, DataConfigOfReport> { { template, config } }, "rep", dir);
            // Each written file is reported as "|" followed by a backslash path relative to the
            // given folder, on every platform.
            Assert.Equal(@"|\rep\out.xls", result);
            return Read(dir + "rep/out.xls");
        }

        /// <summary>
        /// Reads a written report, and checks that the file holds the workbook once.
        /// </summary>
        private static HSSFWorkbook Read(string path) {
            HSSFWorkbook wb;
            using(FileStream fs = File.OpenRead(path)) {
                wb = new HSSFWorkbook(fs);
            }
            // Writing the loaded workbook to memory gives the length of one copy of it, and the
            // file on disk must be exactly that long.
            using(var ms = new MemoryStream()) {
                wb.Write(ms);
                Assert.Equal(ms.ToArray().Length, new FileInfo(path).Length);
            }
            return wb;
        }

        private static string[] Texts(ISheet sheet, int row) {
            IRow r = sheet.GetRow(row);
            // A missing row reads as no texts, so Assert.Empty also holds for rows the export
            // never created.
            return r == null ? new string[0] : r.Cells.Select(c => c.ToString()).ToArray();
        }

        [Fact]
        public void ExportReportFillsTheTemplateWithTypedCells() {
            ISheet sheet = Export(Data(3), 0, 0).GetSheetAt(0);
            // Row 0 holds the customer from the head table, today's date as yyyy-MM-dd, the line
            // count 3, and the Qty sum 1+2+3 = 6.
            Assert.Equal(new[] { "ACME", DateTime.Now.ToString("yyyy-MM-dd"), "3", "6" }, Texts(sheet, 0));
            Assert.Equal("Product", sheet.GetRow(1).GetCell(1).StringCellValue);
            for(int i = 1; i <= 3; i++) {
                IRow row = sheet.GetRow(i + 1);
                // $rowindex$ numbers the lines from 1 and is written as text, while Qty, Price and
                // the computed columns are numeric. For i = 2, Amount is 2 × 3.0 = 6 and Double is
                // 4.
                Assert.Equal(i.ToString(), row.GetCell(0).StringCellValue);
                Assert.Equal("p" + i, row.GetCell(1).StringCellValue);
                Assert.Equal(i, row.GetCell(2).NumericCellValue);
                Assert.Equal(1.5 * i, row.GetCell(3).NumericCellValue);
                Assert.Equal(1.5 * i * i, row.GetCell(4).NumericCellValue);
                Assert.Equal(2 * i, row.GetCell(5).NumericCellValue);
                // DateTime values become date cells formatted yyyy-MM-dd, and every line's date
                // cell shares the first line's style index.
                Assert.Equal(new DateTime(2026, 1, i), row.GetCell(6).DateCellValue);
                Assert.Equal("yyyy-MM-dd", row.GetCell(6).CellStyle.GetDataFormatString());
                Assert.Equal(sheet.GetRow(2).GetCell(6).CellStyle.Index, row.GetCell(6).CellStyle.Index);
            }
            // Nothing is written below the last data row.
            Assert.Empty(Texts(sheet, 5));
        }

        [Fact]
        public void ExportReportWritesEveryTemplateAndKeepsGapsNumbersAndFooters() {
            string first = ExcelHelperExTests.Book(dir + "a.xls",
                new object[] { "$product$", null, "$qty$" },
                new object[] { "Total", 1, "#sum(Amount)#", "#count# Lines" });
            string second = ExcelHelperExTests.Book(dir + "b.xls", new object[] { "$product$" });
            var templates = new Dictionary<string, DataConfigOfReport> {
                { first, new DataConfigOfReport { FileName = "a" } },
                { second, new DataConfigOfReport { FileName = "b" } }
            };
            // Both templates are exported and their results are joined into one string, a's file
            // then b's.
            Assert.Equal(@"|\rep\a.xls|\rep\b.xls", ReportHelper.ExportReport(Data(2), "order", templates, "rep", dir));
            ISheet sheet = Read(dir + "rep/a.xls").GetSheetAt(0);
            Assert.Equal(new[] { "p1", "1" }, Texts(sheet, 0));
            Assert.Equal(2, sheet.GetRow(1).GetCell(2).NumericCellValue);
            // The footer row moves down to row 2 below the data and keeps its number 1.
            // "#sum(Amount)#" gives 4.5, and "#count#" inside other text is replaced in place,
            // giving "2 Lines".
            Assert.Equal(new[] { "Total", "1", "4.5", "2 Lines" }, Texts(sheet, 2));
            // The second template has only a line row, so "p2" lands in row 1 there too.
            Assert.Equal(new[] { "p2" }, Texts(Read(dir + "rep/b.xls").GetSheetAt(0), 1));
        }

        [Fact]
        public void SheetSizeGivesASheetForEachPageWithItsOwnCountAndSum() {
            DataSet data = Data(5);
            // A value that is not a number counts as zero in the sum.
            data.Tables["lines"].Rows[4]["Qty"] = DBNull.Value;
            // Two lines per sheet over five lines gives three sheets, holding 2, 2 and 1 lines.
            HSSFWorkbook wb = Export(data, 2, 0);
            Assert.Equal(3, wb.NumberOfSheets);
            // Each sheet's count and Qty sum cover only its own lines: 1+2 = 3, 3+4 = 7, and 0 for
            // the fifth line, whose Qty is null.
            string[][] heads = { new[] { "2", "3" }, new[] { "2", "7" }, new[] { "1", "0" } };
            for(int page = 0; page < 3; page++) {
                ISheet sheet = wb.GetSheetAt(page);
                Assert.Equal(heads[page], Texts(sheet, 0).Skip(2));
                // Row numbers start again at 1 on every sheet.
                Assert.Equal("1", sheet.GetRow(2).GetCell(0).StringCellValue);
                Assert.Equal("p" + (page * 2 + 1), sheet.GetRow(2).GetCell(1).StringCellValue);
            }
            Assert.Equal("p2", Texts(wb.GetSheetAt(0), 3)[1]);
            Assert.Empty(Texts(wb.GetSheetAt(0), 4));
            Assert.Empty(Texts(wb.GetSheetAt(2), 3));
        }

        [Fact]
        public void RangeSizeLeavesABlankBlockAfterEachRange() {
            // RangeSize 2 puts one blank row after every two lines but not after the last, giving
            // p1, p2, blank, p3, p4, blank, p5 from row 2 on.
            ISheet sheet = Export(Data(5), 0, 2).GetSheetAt(0);
            string[] products = Enumerable.Range(2, 7).Select(i => Texts(sheet, i)[1]).ToArray();
            Assert.Equal(new[] { "p1", "p2", "", "p3", "p4", "", "p5" }, products);
            // The blank row has cells, and every one of them holds empty text.
            Assert.All(Texts(sheet, 4), text => Assert.Equal("", text));
            // $rowindex$ keeps counting across ranges, so the first line after the gap is numbered
            // "3".
            Assert.Equal("3", Texts(sheet, 5)[0]);
        }

        [Fact]
        public void ComputeEvaluatesOnlyWhenAskedAndGivesBackWhatItCannot() {
            // Compute evaluates only when its flag is true. An expression it cannot evaluate comes
            // back unchanged, and whitespace gives "".
            Assert.Equal("7.5", ReportHelper.Compute(true, "3*2.5"));
            Assert.Equal("3*2.5", ReportHelper.Compute(false, "3*2.5"));
            Assert.Equal("abc*2", ReportHelper.Compute(true, "abc*2"));
            Assert.Equal("", ReportHelper.Compute(true, " "));
        }
    }
}
