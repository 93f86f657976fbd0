/*
 * Writes small DataTables through each NPOIExcelHelper export method into fresh temporary
 * workbooks, then reopens the files with NPOI and checks cell text, numeric cells, header style,
 * fill colours and the returned row counts. The assembly attribute makes every test class in this
 * assembly run one at a time. PortUtil2 is driven through static OpenCom, ReceiveDataArray and
 * CloseCom calls, so tests running concurrently would share that port.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using HelpLib.ExcelHelper;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpeciesTesting.Tests
{
    public class ExcelExportTests
    {
        /// <summary>
        /// Each call makes its own GUID-named folder, so no two tests ever write the same file. The
        /// extension chooses the format: .xls gives HSSF, .xlsx gives XSSF, and .txt makes the
        /// export return -1.
        /// </summary>
        private static string TempFile(string extension)
        {
            string dir = Path.Combine(Path.GetTempPath(), "excel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "book" + extension);
        }

        /// <summary>
        /// WorkbookFactory detects the format from the file content, so the test can check which
        /// workbook type the extension produced.
        /// </summary>
        private static IWorkbook Open(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return WorkbookFactory.Create(stream);
            }
        }

        /// <summary>
        /// All three columns are untyped, so they hold strings. Numeric-looking text such as "1"
        /// reaches the helper as text, and only the export decides whether it becomes a number.
        /// </summary>
        private static DataTable Table(params object[][] rows)
        {
            DataTable table = new DataTable();
            table.Columns.Add("NAME");
            table.Columns.Add("QTY");
            table.Columns.Add("CODE");
            foreach (object[] row in rows)
            {
                // Each row array may hold at most three values; a null becomes DBNull in the row.
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Each row describes one data column by NAME, with TYPE 2 marking it numeric. NAME has no
        /// row, so that column stays text. ISDECIMAL is 0 for QTY and 1 for CODE.
        /// </summary>
        private static DataTable ColumnTypes()
        {
            DataTable types = new DataTable();
            types.Columns.Add("NAME");
            types.Columns.Add("TYPE", typeof(int));
            types.Columns.Add("ISDECIMAL", typeof(int));
            types.Rows.Add("QTY", 2, 0);
            types.Rows.Add("CODE", 2, 1);
            return types;
        }

        /// <summary>
        /// Runs once per format to show both workbook kinds get the same header style, cell types
        /// and fills.
        /// </summary>
        [Theory]
        [InlineData(".xls", typeof(HSSFWorkbook))]
        [InlineData(".xlsx", typeof(XSSFWorkbook))]
        public void DataTableToExcel_writes_bold_header_text_cells_and_colour_group(string extension, Type format)
        {
            string path = TempFile(extension);
            // CODE values are 7, x, y and 5. Only 5 is a key in the colour map below, and x and y
            // are not numbers.
            DataTable data = Table(new object[] { "a", "1", "7" }, new object[] { "b", "2", "x" },
                new object[] { "c", "3", "y" }, new object[] { "d", "4", "5" });
            int rows;
            using (NPOIExcelHelper helper = new NPOIExcelHelper(path))
            {
                // The first true writes the header and the false adds no blank row, so data starts
                // on sheet row 1. The colour value "1" maps to Aqua.
                rows = helper.DataTableToExcel(data, "S1", true, false, new Dictionary<int, string> { { 5, "1" } }, true);
            }

            // The count is one header row plus four data rows, giving 5.
            Assert.Equal(5, rows);
            IWorkbook book = Open(path);
            Assert.IsType(format, book);
            ISheet sheet = book.GetSheet("S1");
            ICell header = sheet.GetRow(0).GetCell(2);
            Assert.Equal("CODE", header.StringCellValue);
            // 700 is NPOI's bold weight; the font is looked up through the index stored on the
            // cell style.
            Assert.Equal(700, book.GetFontAt(header.CellStyle.FontIndex).Boldweight);
            // Sheet row 2 is data row b. Its QTY stays a string cell because this export writes
            // text.
            Assert.Equal("2", sheet.GetRow(2).GetCell(1).StringCellValue);
            // The key 5 sits on data row 3 (sheet row 4); its fill goes to the two rows above too.
            for (int r = 2; r <= 4; r++)
            {
                Assert.Equal(HSSFColor.Aqua.Index, sheet.GetRow(r).GetCell(2).CellStyle.FillForegroundColor);
            }
            // Sheet row 1 holds code 7, which is not a key, so it stays outside the group.
            Assert.NotEqual(HSSFColor.Aqua.Index, sheet.GetRow(1).GetCell(2).CellStyle.FillForegroundColor);
        }

        /// <summary>
        /// The same two-row table goes through all five export methods to show they share the
        /// blank-row and colour behaviour.
        /// </summary>
        [Theory]
        [InlineData("DataTableToExcel")]
        [InlineData("DataTablesToExcel")]
        [InlineData("DataTablesToExcelSplitDesignDetail")]
        [InlineData("DataTableToExcelPZSYQY")]
        [InlineData("DataTablesToExcelFormat")]
        public void Blank_header_row_stays_and_a_colour_key_on_the_first_data_row_colours_it(string export)
        {
            string path = TempFile(".xlsx");
            DataTable data = Table(new object[] { "a", "1", "7" }, new object[] { "b", "2", "8" });
            // The key 7 matches CODE on the first data row, and the colour value "2" maps to
            // Maroon.
            Dictionary<int, string> colours = new Dictionary<int, string> { { 7, "2" } };
            int rows;
            using (NPOIExcelHelper helper = new NPOIExcelHelper(path))
            {
                // The single true is passed as both the header flag and the blank-row flag for the
                // one sheet.
                List<bool> yes = new List<bool> { true };
                switch (export)
                {
                    case "DataTableToExcel":
                        rows = helper.DataTableToExcel(data, "S", true, true, colours);
                        break;
                    case "DataTablesToExcel":
                        rows = helper.DataTablesToExcel(new List<DataTable> { data }, new List<string> { "S" }, yes, yes, new List<Dictionary<int, string>> { colours });
                        break;
                    case "DataTablesToExcelSplitDesignDetail":
                        // Every argument is keyed by group 0, holding a one-sheet list.
                        rows = helper.DataTablesToExcelSplitDesignDetail(new Dictionary<int, List<DataTable>> { { 0, new List<DataTable> { data } } },
                            new Dictionary<int, List<string>> { { 0, new List<string> { "S" } } }, new Dictionary<int, List<bool>> { { 0, yes } },
                            new Dictionary<int, List<bool>> { { 0, yes } }, new Dictionary<int, List<Dictionary<int, string>>> { { 0, new List<Dictionary<int, string>> { colours } } });
                        break;
                    case "DataTableToExcelPZSYQY":
                        // From column 1 on, the cells are written as numbers, which does not
                        // change where the rows and fills land.
                        rows = helper.DataTableToExcelPZSYQY(data, "S", true, true, colours, numcol: 1);
                        break;
                    default:
                        // The type table makes QTY and CODE numeric here, and the colour still
                        // lands on the same cell.
                        rows = helper.DataTablesToExcelFormat(new List<DataTable> { data }, new List<string> { "S" }, yes, yes, new List<DataTable> { ColumnTypes() }, new List<Dictionary<int, string>> { colours });
                        break;
                }
            }

            // The count is header, blank row and two data rows, giving 4. So the returned count
            // includes the blank row.
            Assert.Equal(4, rows);
            ISheet sheet = Open(path).GetSheet("S");
            // The blank row holds empty text cells rather than missing ones; a missing cell would
            // make GetCell return null and this line would throw.
            Assert.Equal(string.Empty, sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("a", sheet.GetRow(2).GetCell(0).StringCellValue);
            Assert.Equal("b", sheet.GetRow(3).GetCell(0).StringCellValue);
            // With the blank row at sheet row 1, the first data row and its colour key sit on
            // sheet row 2.
            Assert.Equal(HSSFColor.Maroon.Index, sheet.GetRow(2).GetCell(2).CellStyle.FillForegroundColor);
            Assert.NotEqual(HSSFColor.Maroon.Index, sheet.GetRow(1).GetCell(2).CellStyle.FillForegroundColor);
        }

        [Fact]
        public void DataTablesToExcel_writes_one_sheet_per_table_and_refuses_unknown_extension()
        {
            string path = TempFile(".xlsx");
            int rows;
            using (NPOIExcelHelper helper = new NPOIExcelHelper(path))
            {
                // The first sheet gets a header and the second does not; neither gets a blank row.
                // Each sheet here comes to two rows.
                rows = helper.DataTablesToExcel(new List<DataTable> { Table(new object[] { "a", "1", "2" }), Table(new object[] { "b", "3", "4" }, new object[] { "c", "5", "6" }) },
                    new List<string> { "First", "Second" }, new List<bool> { true, false }, new List<bool> { false, false });
            }

            Assert.Equal(2, rows);
            IWorkbook book = Open(path);
            Assert.Equal("NAME", book.GetSheet("First").GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("a", book.GetSheet("First").GetRow(1).GetCell(0).StringCellValue);
            // Without a header, the second table's rows start at sheet row 0, so its second row
            // "c" is on row 1.
            Assert.Equal("c", book.GetSheet("Second").GetRow(1).GetCell(0).StringCellValue);

            using (NPOIExcelHelper helper = new NPOIExcelHelper(TempFile(".txt")))
            {
                // The same call on a .txt path writes nothing and returns -1, even with an empty
                // table.
                Assert.Equal(-1, helper.DataTablesToExcel(new List<DataTable> { Table() }, new List<string> { "S" }, new List<bool> { true }, new List<bool> { false }));
            }
        }

        [Fact]
        public void DataTablesToExcelSplitDesignDetail_writes_every_group()
        {
            string path = TempFile(".xls");
            using (NPOIExcelHelper helper = new NPOIExcelHelper(path))
            {
                // Groups 0 and 1 each hold one table with its own sheet name, and both sheets end
                // up in the same workbook. Each sheet has a header plus one row.
                int rows = helper.DataTablesToExcelSplitDesignDetail(
                    new Dictionary<int, List<DataTable>> { { 0, new List<DataTable> { Table(new object[] { "a", "1", "2" }) } }, { 1, new List<DataTable> { Table(new object[] { "b", "3", "4" }) } } },
                    new Dictionary<int, List<string>> { { 0, new List<string> { "G0" } }, { 1, new List<string> { "G1" } } },
                    new Dictionary<int, List<bool>> { { 0, new List<bool> { true } }, { 1, new List<bool> { true } } },
                    new Dictionary<int, List<bool>> { { 0, new List<bool> { false } }, { 1, new List<bool> { false } } });
                Assert.Equal(2, rows);
            }

            IWorkbook book = Open(path);
            Assert.Equal("a", book.GetSheet("G0").GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("b", book.GetSheet("G1").GetRow(1).GetCell(0).StringCellValue);
        }

        [Fact]
        public void DataTableToExcelPZSYQY_writes_numeric_cells_from_numcol_on()
        {
            string path = TempFile(".xlsx");
            using (NPOIExcelHelper helper = new NPOIExcelHelper(path))
            {
                // With numcol 1, column 0 stays text even though "12" looks numeric, and columns 1
                // and 2 become numbers. The second row holds an empty string and a null, which
                // becomes DBNull. The count is header plus two rows, giving 3.
                Assert.Equal(3, helper.DataTableToExcelPZSYQY(Table(new object[] { "12", "1.23456", "8" }, new object[] { "13", "", null }), "S", true, numcol: 1));
            }

            ISheet sheet = Open(path).GetSheet("S");
            IRow row = sheet.GetRow(1);
            Assert.Equal(CellType.String, row.GetCell(0).CellType);
            // 1.23456 comes back as 1.2346, so values are rounded to four decimal places, not cut
            // off.
            Assert.Equal(1.2346, row.GetCell(1).NumericCellValue);
            Assert.Equal(8, row.GetCell(2).NumericCellValue);
            // Empty values are written as empty text cells, as DataTableToExcelFormat does.
            Assert.Equal(string.Empty, sheet.GetRow(2).GetCell(1).StringCellValue);
            // A DBNull value is written as empty text as well, not as a missing cell.
            Assert.Equal(string.Empty, sheet.GetRow(2).GetCell(2).StringCellValue);
        }

        [Fact]
        public void DataTableToExcelFormat_writes_type_2_columns_as_numbers()
        {
            string path = TempFile(".xls");
            using (NPOIExcelHelper helper = new NPOIExcelHelper(path))
            {
                // The header is written without being asked for, so three data rows give 4. Types
                // come only from ColumnTypes: QTY and CODE are numeric, NAME is text.
                Assert.Equal(4, helper.DataTableToExcelFormat(Table(new object[] { "a", "12", "5" }, new object[] { "b", "1.300", "2.5" }, new object[] { "c", "", "" }), "S", ColumnTypes()));
            }

            ISheet sheet = Open(path).GetSheet("S");
            Assert.Equal(CellType.String, sheet.GetRow(1).GetCell(0).CellType);
            Assert.Equal(12, sheet.GetRow(1).GetCell(1).NumericCellValue);
            // "1.300" is parsed to the number 1.3, so trailing zeros in the text are not kept.
            Assert.Equal(1.3, sheet.GetRow(2).GetCell(1).NumericCellValue);
            Assert.Equal(2.5, sheet.GetRow(2).GetCell(2).NumericCellValue);
            // An empty value in a numeric column is written as a string cell rather than a zero.
            Assert.Equal(CellType.String, sheet.GetRow(3).GetCell(1).CellType);
        }

        /// <summary>
        /// The two sheets get identical data and differ only in their type tables, so any
        /// difference comes from the types.
        /// </summary>
        [Fact]
        public void DataTablesToExcelFormat_types_each_sheet_by_its_own_column_table()
        {
            string path = TempFile(".xlsx");
            DataTable textOnly = ColumnTypes();
            // Setting QTY's TYPE to 1 leaves CODE as the only numeric column in the second table.
            textOnly.Rows[0]["TYPE"] = 1;
            using (NPOIExcelHelper helper = new NPOIExcelHelper(path))
            {
                Assert.Equal(2, helper.DataTablesToExcelFormat(new List<DataTable> { Table(new object[] { "a", "12", "5" }), Table(new object[] { "b", "12", "5" }) },
                    new List<string> { "Typed", "Text" }, new List<bool> { true, true }, new List<bool> { false, false }, new List<DataTable> { ColumnTypes(), textOnly }));
            }

            IWorkbook book = Open(path);
            Assert.Equal(12, book.GetSheet("Typed").GetRow(1).GetCell(1).NumericCellValue);
            // The same "12" stays text on the Text sheet, while CODE, still TYPE 2, is numeric
            // there.
            Assert.Equal("12", book.GetSheet("Text").GetRow(1).GetCell(1).StringCellValue);
            Assert.Equal(5, book.GetSheet("Text").GetRow(1).GetCell(2).NumericCellValue);
        }
    }
}
