/*
 * Builds small workbooks directly with NPOI, holding text, numbers, date-formatted cells and
 * missing cells, then reads them back through the NPOIExcelHelper import methods. The tests check
 * column names, row counts and how each method writes dates, numbers and missing cells into a
 * DataTable. Sheet writes a file into its own GUID-named temp folder, and Read disposes the helper
 * as soon as its single read returns.
 */
using System;
using System.Data;
using System.IO;
using HelpLib.ExcelHelper;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace SpeciesTesting.Tests
{
    public class ExcelImportTests
    {
        /// <summary>
        /// Writes a one-sheet workbook: null leaves the cell out, a DateTime becomes a date-formatted
        /// number, a double a number and anything else text.
        /// </summary>
        private static string Sheet(string extension, params object[][] rows)
        {
            // Any extension other than .xls gives an XSSF workbook.
            IWorkbook book = extension == ".xls" ? new HSSFWorkbook() : (IWorkbook)new XSSFWorkbook();
            ICellStyle dateStyle = book.CreateCellStyle();
            // One shared date-formatted style marks the DateTime cells as dates, so readers that
            // check the cell format treat them as dates and not as plain numbers.
            dateStyle.DataFormat = book.CreateDataFormat().GetFormat("yyyy-mm-dd");
            ISheet sheet = book.CreateSheet("Data");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    object value = rows[r][c];
                    if (value is DateTime date)
                    {
                        ICell cell = row.CreateCell(c);
                        cell.SetCellValue(date);
                        cell.CellStyle = dateStyle;
                    }
                    else if (value is double number)
                    {
                        row.CreateCell(c).SetCellValue(number);
                    }
                    else if (value != null)
                    {
                        row.CreateCell(c).SetCellValue(value.ToString());
                    }
                }
            }
            string dir = Path.Combine(Path.GetTempPath(), "excel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "book" + extension);
            using (FileStream stream = File.Create(path))
            {
                book.Write(stream);
            }
            return path;
        }

        /// <summary>
        /// The header row is followed by one full row and a second row whose date cell is left out.
        /// Only the first row has a date.
        /// </summary>
        private static string Daily(string extension = ".xlsx")
        {
            return Sheet(extension, new object[] { "NAME", "DAY", "QTY" },
                new object[] { "a", new DateTime(2026, 12, 14), 3.0 },
                new object[] { "b", null, 4.0 });
        }

        private static DataTable Read(string path, Func<NPOIExcelHelper, DataTable> read)
        {
            using (NPOIExcelHelper helper = new NPOIExcelHelper(path))
            {
                return read(helper);
            }
        }

        [Theory]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void ExcelToDataTable_reads_header_dates_and_leaves_missing_cells_null(string extension)
        {
            // The sheet is chosen by name, and true takes row 0 as column names.
            DataTable data = Read(Daily(extension), h => h.ExcelToDataTable(true, "Data"));

            Assert.Equal(new[] { "NAME", "DAY", "QTY" }, new[] { data.Columns[0].ColumnName, data.Columns[1].ColumnName, data.Columns[2].ColumnName });
            Assert.Equal(2, data.Rows.Count);
            // The date cell comes back as text with slashes between year, month and day, and the
            // double 3.0 comes back as "3".
            Assert.Equal("2026/12/14", data.Rows[0]["DAY"]);
            Assert.Equal("3", data.Rows[0]["QTY"]);
            // This overload leaves a missing cell as DBNull; the overloads tested below give an
            // empty string instead.
            Assert.Equal(DBNull.Value, data.Rows[1]["DAY"]);

            // A path with no file gives null rather than an exception.
            Assert.Null(Read(Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N") + ".xlsx"), h => h.ExcelToDataTable(true)));
        }

        [Fact]
        public void ExcelToDataTableNoNull_gives_empty_strings_for_missing_cells()
        {
            DataTable data = Read(Daily(), h => h.ExcelToDataTableNoNull(true));

            Assert.Equal("2026/12/14", data.Rows[0]["DAY"]);
            Assert.Equal(string.Empty, data.Rows[1]["DAY"]);
        }

        [Fact]
        public void ExcelToDataTableNoNullWithCLen_reads_at_most_colLen_columns()
        {
            // A colLen of 2 keeps NAME and DAY and drops QTY.
            DataTable data = Read(Daily(), h => h.ExcelToDataTableNoNullWithCLen(true, 2));

            Assert.Equal(2, data.Columns.Count);
            Assert.Equal("2026/12/14", data.Rows[0]["DAY"]);
            Assert.Equal(string.Empty, data.Rows[1]["DAY"]);

            // A negative decimal keeps its sign and fraction as "-3.5".
            DataTable negative = Read(Sheet(".xlsx", new object[] { "NAME", "QTY" }, new object[] { "a", -3.5 }), h => h.ExcelToDataTableNoNullWithCLen(true, 2));
            Assert.Equal("-3.5", negative.Rows[0]["QTY"]);
        }

        [Fact]
        public void ExcelToDataTable_with_column_count_reads_that_many_columns()
        {
            // The int overload also caps the columns at two, and like the NoNull methods it gives
            // empty strings for missing cells.
            DataTable data = Read(Daily(), h => h.ExcelToDataTable(true, 2));

            Assert.Equal(2, data.Columns.Count);
            Assert.Equal("2026/12/14", data.Rows[0]["DAY"]);
            Assert.Equal(string.Empty, data.Rows[1]["DAY"]);
        }

        [Fact]
        public void ExcelToDataTableDailyNew_formats_column_1_as_a_date()
        {
            // 9999 is passed as the second argument; the sheet here has only two data rows.
            DataTable data = Read(Daily(), h => h.ExcelToDataTableDailyNew(true, 9999));

            // Unlike ExcelToDataTable, this method writes the date with dashes.
            Assert.Equal("2026-12-14", data.Rows[0]["DAY"]);
            Assert.Equal("3", data.Rows[0]["QTY"]);
            Assert.Equal(string.Empty, data.Rows[1]["DAY"]);
        }

        [Fact]
        public void ExcelToDataTableDaily_puts_values_under_their_headers_and_splits_the_date()
        {
            // The first data row stops after WIN_S, so its YEAR, MON and DAY cells are missing.
            // The second row has them all.
            string path = Sheet(".xlsx", new object[] { "ID", "STATION", "C_DATETIME", "WIN_S-2", "WIN_S", "YEAR", "MON", "DAY" },
                new object[] { 1.0, "S01", "2026/12/14 10:00", 3.5, 7.2 },
                new object[] { 2.0, "S02", "2026/1/5 08:00", 1.5, 2.5, 2026.0, 1.0, 5.0 });

            // 9999 is passed the same way as in the DailyNew test.
            DataTable data = Read(path, h => h.ExcelToDataTableDaily(true, 9999));

            // C_DATETIME is read but not kept as a column; its text supplies the date parts.
            Assert.False(data.Columns.Contains("C_DATETIME"));
            Assert.Equal(2, data.Rows.Count);
            DataRow row = data.Rows[0];
            // WIN_S-2 becomes WIN_S_2MI_AVG and WIN_S becomes WIN_S_MAX. The missing date cells of
            // this row are filled from the C_DATETIME text, with the month written without a
            // leading zero.
            Assert.Equal(new object[] { "S01", "3.5", "7.2", "2026", "12", "14" },
                new[] { row["STATION"], row["WIN_S_2MI_AVG"], row["WIN_S_MAX"], row["YEAR"], row["MON"], row["DAY"] });
            Assert.Equal("S02", data.Rows[1]["STATION"]);

            string withoutDate = Sheet(".xlsx", new object[] { "ID", "STATION", "C_DATETIME" }, new object[] { 1.0, "S01", "2026/12/14 10:00" });
            // A header with only ID, STATION and C_DATETIME, and none of the wind or date columns,
            // makes the method return null.
            Assert.Null(Read(withoutDate, h => h.ExcelToDataTableDaily(true, 9999)));
        }

        [Fact]
        public void ExcelToDataTable_with_columns_fills_exactly_those_columns()
        {
            string path = Sheet(".xlsx", new object[] { "NAME", "QTY" }, new object[] { "x", 2.0 }, new object[] { "y", null });
            DataTable columns = new DataTable();
            columns.Columns.Add("NAME", typeof(string));
            columns.Columns.Add("QTY", typeof(int));

            // The given columns fix both the names and the types of the result.
            DataTable data = Read(path, h => h.ExcelToDataTable(true, columns.Columns));

            Assert.Equal(2, data.Columns.Count);
            Assert.Equal(typeof(int), data.Columns["QTY"].DataType);
            Assert.Equal(2, data.Rows.Count);
            Assert.Equal("x", data.Rows[0]["NAME"]);
            // The sheet's double 2.0 is stored as the int 2 because QTY is typed int.
            Assert.Equal(2, data.Rows[0]["QTY"]);
            // A missing cell in the typed column is DBNull, not 0.
            Assert.Equal(DBNull.Value, data.Rows[1]["QTY"]);
        }
    }
}
