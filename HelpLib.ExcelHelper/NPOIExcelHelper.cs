/*
 * Writes DataTables into new .xls or .xlsx workbooks through NPOI and reads a worksheet back into
 * a DataTable, mostly of strings. An instance is bound to one path given at construction. Every
 * export or import call first closes the stream a previous call left in fs, then opens that path
 * again and assigns the shared workbook field, so calls on one instance must run one at a time.
 * Exports write optional header rows, the cell values and, when a group dictionary is given, fill
 * colours from a 20-entry palette. They return a sheet row count, or -1 on error, while the
 * readers return null on errors caught inside their try. IsDateValue and IsNumeric steer date
 * conversion in the readers, IsDic chooses between double and int in the typed exports, and
 * Dispose closes whatever stream is still open.
 */
namespace HelpLib.ExcelHelper
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Text.RegularExpressions;
    using NPOI.HSSF.UserModel;
    using NPOI.HSSF.Util;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;

    /********************************************************
     * EXCELのimport、export
     * ========================
     * FUNCTION:DataTableToExcel，DataTable转EXCEL
     *          DataTablesToExcel,dataTableList=>EXCEL
     *          ExcelToDataTable,EXCEL load to DataTable
     * =========================
     * Template NPOI.dll      
     *******************************************************/
    public class NPOIExcelHelper : IDisposable
    {
        /// <summary>
        /// Set once by the constructor and never changed, so every call on this instance opens the
        /// same path. The exports recreate the file, and the readers require it to exist.
        /// </summary>
        private string fileName; // ファイル名        
        /// <summary>
        /// Holds the workbook of the most recent call. A call assigns it only when the file name
        /// matches .xlsx or .xls, so on a name matching neither it keeps the previous call's
        /// workbook, or null on a fresh instance.
        /// </summary>
        private IWorkbook workbook;
        /// <summary>
        /// Stream of the most recent call. The next call closes it before reopening the path, and
        /// Dispose closes it at the end of the instance's life.
        /// </summary>
        private FileStream fs;
        /// <summary>
        /// Guards Dispose(bool) so that a second Dispose does nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Only stores the path. No file is touched until the first export or import, so a bad path
        /// shows up there as -1 or null.
        /// </summary>
        public NPOIExcelHelper(string fileName)
        {
            this.fileName = fileName;
            disposed = false;
        }

        #region DataTable转EXCEL
        /// <summary>
        /// 将传入的dataTable导出为excel文档
        /// </summary>
        /// <param name="isColumnWritten">DataTable的列名是否要导出</param>
        public int DataTableToExcel(DataTable data, string sheetName, bool isColumnWritten, bool isColumnBlank = false, Dictionary<int, string> dicSplitCode = null, bool isHeadBold = false)
        {
            // Writes one DataTable to a single new sheet and returns the number of sheet rows
            // written, header rows included. For 10 data rows this is 11 with a plain header, 12
            // with the blank second header row, and 10 with no header. i and j are declared here
            // because the colour branch and the row loop share them.
            int i = 0;
            int j = 0;
            int count = 0;
            ISheet sheet = null;

            // Filled only when dicSplitCode has entries. Its position order is the palette order
            // used by the group-number lookup further down.
            List<ICellStyle> lstColor = new List<ICellStyle>();
            bool b_lstColorIsNotNull = false;

            // The same path is reopened on every call, so the stream a previous call left in fs
            // must be released first or the new FileStream cannot open the file. FileMode.Create
            // truncates an existing file at once, so an export that fails later leaves an empty or
            // partly written file behind.
            fs?.Close();
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);

            // ".xlsx" is tested before ".xls" because ".xls" is also found inside ".xlsx". The
            // test searches the whole file name, not just the extension, so "out.xlsx.tmp" also
            // gives an XSSF workbook. A match at index 0, where the name starts with the
            // extension, does not count.
            if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本
                workbook = new HSSFWorkbook();

            // A name with neither extension gives no workbook: the file is closed and -1 returned.
            if (workbook == null)
            {
                fs.Close();
                return -1;
            }

            // The bold header style is created on every call but applied only when isHeadBold is
            // true.
            ICellStyle cellStyle_Head = workbook.CreateCellStyle();
            IFont boldFont = workbook.CreateFont();
            boldFont.Boldweight = (short)FontBoldWeight.Bold;
            cellStyle_Head.SetFont(boldFont);

            // Keys of dicSplitCode are integer cell values. Values are 1-based group numbers held
            // as text. An empty dictionary behaves like null and turns colouring off.
            if (dicSplitCode != null && dicSplitCode.Count > 0)
            {
                b_lstColorIsNotNull = true;

                // Twenty solid-fill styles are created and added in a fixed order. Reordering or
                // inserting entries changes the colour every existing group number maps to,
                // because the lookup is by position.
                ICellStyle cellStyle = workbook.CreateCellStyle();
                cellStyle.FillForegroundColor = HSSFColor.Aqua.Index;
                cellStyle.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle);
                ICellStyle cellStyle2 = workbook.CreateCellStyle();
                cellStyle2.FillForegroundColor = HSSFColor.Maroon.Index;
                cellStyle2.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle2);


                ICellStyle cellStyle3 = workbook.CreateCellStyle();
                cellStyle3.FillForegroundColor = HSSFColor.LightYellow.Index;
                cellStyle3.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle3);
                ICellStyle cellStyle4 = workbook.CreateCellStyle();
                cellStyle4.FillForegroundColor = HSSFColor.BlueGrey.Index;
                cellStyle4.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle4);

                ICellStyle cellStyle5 = workbook.CreateCellStyle();
                cellStyle5.FillForegroundColor = HSSFColor.BrightGreen.Index;
                cellStyle5.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle5);
                ICellStyle cellStyle6 = workbook.CreateCellStyle();
                cellStyle6.FillForegroundColor = HSSFColor.Brown.Index;
                cellStyle6.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle6);

                ICellStyle cellStyle7 = workbook.CreateCellStyle();
                cellStyle7.FillForegroundColor = HSSFColor.Coral.Index;
                cellStyle7.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle7);
                ICellStyle cellStyle8 = workbook.CreateCellStyle();
                cellStyle8.FillForegroundColor = HSSFColor.CornflowerBlue.Index;
                cellStyle8.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle8);

                ICellStyle cellStyle9 = workbook.CreateCellStyle();
                cellStyle9.FillForegroundColor = HSSFColor.Gold.Index;
                cellStyle9.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle9);
                ICellStyle cellStyle10 = workbook.CreateCellStyle();
                cellStyle10.FillForegroundColor = HSSFColor.Green.Index;
                cellStyle10.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle10);

                ICellStyle cellStyle11 = workbook.CreateCellStyle();
                cellStyle11.FillForegroundColor = HSSFColor.Indigo.Index;
                cellStyle11.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle11);
                ICellStyle cellStyle12 = workbook.CreateCellStyle();
                cellStyle12.FillForegroundColor = HSSFColor.Lavender.Index;
                cellStyle12.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle12);

                ICellStyle cellStyle13 = workbook.CreateCellStyle();
                cellStyle13.FillForegroundColor = HSSFColor.LemonChiffon.Index;
                cellStyle13.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle13);
                ICellStyle cellStyle14 = workbook.CreateCellStyle();
                cellStyle14.FillForegroundColor = HSSFColor.LightBlue.Index;
                cellStyle14.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle14);

                ICellStyle cellStyle15 = workbook.CreateCellStyle();
                cellStyle15.FillForegroundColor = HSSFColor.LightGreen.Index;
                cellStyle15.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle15);
                ICellStyle cellStyle16 = workbook.CreateCellStyle();
                cellStyle16.FillForegroundColor = HSSFColor.LightOrange.Index;
                cellStyle16.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle16);

                ICellStyle cellStyle17 = workbook.CreateCellStyle();
                cellStyle17.FillForegroundColor = HSSFColor.LightTurquoise.Index;
                cellStyle17.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle17);
                ICellStyle cellStyle18 = workbook.CreateCellStyle();
                cellStyle18.FillForegroundColor = HSSFColor.Orange.Index;
                cellStyle18.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle18);

                ICellStyle cellStyle19 = workbook.CreateCellStyle();
                cellStyle19.FillForegroundColor = HSSFColor.Red.Index;
                cellStyle19.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle19);
                ICellStyle cellStyle20 = workbook.CreateCellStyle();
                cellStyle20.FillForegroundColor = HSSFColor.Pink.Index;
                cellStyle20.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle20);
            }

            // Everything from sheet creation to the final write runs inside this try. Any failure
            // there, including bad values reached by the colour lookup, prints the message and
            // makes the call return -1.
            try
            {
                if (workbook != null)
                {
                    sheet = workbook.CreateSheet(sheetName);
                }
                else
                {
                    return -1;
                }

                // Three header modes set where data starts: no header (data from sheet row 0), one
                // row of column names (data from row 1), or names followed by a row of empty
                // strings (data from row 2).
                if (isColumnWritten == true) //写入DataTable的列名
                {
                    if (!isColumnBlank)
                    {
                        // Column names come from DataColumn.ColumnName in DataTable order, so
                        // sheet column j always matches DataTable column j.
                        IRow row = sheet.CreateRow(0);
                        for (j = 0; j < data.Columns.Count; ++j)
                        {
                            row.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);

                            if (isHeadBold)
                            {
                                row.Cells[j].CellStyle = cellStyle_Head;
                            }
                        }

                        // count holds the index of the next sheet row to create. From here on it
                        // advances once per data row.
                        count = 1;
                    }
                    else
                    {
                        IRow row1, row2;
                        // The second row is filled with empty strings rather than left absent, so
                        // it exists as a real row with cells.
                        row1 = sheet.CreateRow(0);
                        row2 = sheet.CreateRow(1);
                        for (j = 0; j < data.Columns.Count; ++j)
                        {
                            row1.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);

                            if (isHeadBold)
                            {
                                row1.Cells[j].CellStyle = cellStyle_Head;
                            }

                            row2.CreateCell(j).SetCellValue(string.Empty);
                        }
                        count = 2;
                    }
                }
                else
                {
                    count = 0;
                }

                // Every value is written as a text cell through ToString. DBNull becomes an empty
                // string, and numbers and dates are formatted with the current culture, so Excel
                // sees text, not numbers.
                for (i = 0; i < data.Rows.Count; ++i)
                {
                    IRow row = sheet.CreateRow(count);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());

                        ICell cell = row.GetCell(j);


                        // Colouring is considered only from the third column on (j of 2 or more)
                        // and only on data rows 0, 3, 6 and so on, each of which anchors one group
                        // of three stacked rows.
                        if (b_lstColorIsNotNull && j > 1 && (i % 3) == 0)
                        {
                            // DBNull and empty values are skipped before conversion. Any other
                            // value in such a cell must convert to Int32. Text such as "abc" or
                            // "3.5" throws, and the whole export then returns -1.
                            if (DBNull.Value != data.Rows[i][j] && !string.IsNullOrEmpty(data.Rows[i][j].ToString()))
                            {
                                int id = Convert.ToInt32(data.Rows[i][j]);
                                // A value with no entry in dicSplitCode leaves the cell, and the
                                // two rows above it, with the default style.
                                if (dicSplitCode.ContainsKey(id))
                                {
                                    // The group number in dicSplitCode is 1-based and wraps every
                                    // 20 colours. "1" and "21" both give index 0 (Aqua), and "23"
                                    // gives index 2 (LightYellow). The value must parse as an
                                    // integer of 1 or more. "0" gives index -1, which throws
                                    // inside the try, so the whole export returns -1.
                                    cell.CellStyle = lstColor[(Convert.ToInt32(dicSplitCode[id]) - 1) % 20];

                                    // count is the sheet row of the current cell. The fill is
                                    // copied to the same column in the two sheet rows written just
                                    // before it, so three stacked cells share one colour.
                                    // The first data row has no data rows above it to share it.
                                    if (i == 0)
                                    {
                                        continue;
                                    }
                                    // Worked case with a one-row header: data row i = 3 sits at
                                    // sheet row count = 4, so sheet rows 3 and 2, which are data
                                    // rows 2 and 1, take the same fill. Data rows 1, 2 and 3
                                    // therefore share one colour. The cells exist because all
                                    // earlier rows were written with every column.
                                    ICell cell1 = sheet.GetRow(count - 1).GetCell(j);
                                    ICell cell2 = sheet.GetRow(count - 2).GetCell(j);

                                    cell1.CellStyle = cell.CellStyle;
                                    cell2.CellStyle = cell.CellStyle;
                                }


                            }
                        }
                    }
                    // Advanced after the whole row is written, so when the loop ends count equals
                    // the total number of rows on the sheet.
                    ++count;
                }
                // The whole workbook is serialised into fs only here. Until then nothing but the
                // truncated file exists on disk.
                workbook.Write(fs); //写入到excel
                fs.Dispose();
                fs.Close();

                // On success the return value is the row count traced above. On failure the catch
                // below returns -1, and fs is left open until the next call or Dispose.
                return count;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Writes several DataTables into one workbook, one sheet each, in list order.
        /// lstsheetName, lstisColumnWritten and lstisColumnBlank, and lstColor when it is not null,
        /// are indexed in parallel with lstdata and need at least as many entries. Header rows are
        /// never bold here.
        /// </summary>
        public int DataTablesToExcel(List<DataTable> lstdata, List<string> lstsheetName, List<bool> lstisColumnWritten, List<bool> lstisColumnBlank, List<Dictionary<int, string>> lstColor = null)
        {
            // A file name with neither extension reaches the null check below and returns -1. By
            // then the file has already been created or truncated, and fs stays open until
            // the next call or Dispose.
            fs?.Close();
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            // Same extension test as the single-table export: ".xlsx" first, searched in the whole
            // file name.
            if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本
                workbook = new HSSFWorkbook();

            try
            {
                if (workbook == null)
                {
                    return -1;
                }

                // Reset by each sheet's header step, so the value returned at the end is the row
                // count of the last sheet only. Sheets of 5 and 3 data rows with one-row headers
                // return 4.
                int allRowCount = 0;

                // An empty lstdata writes a workbook with no sheets and returns 0.
                for (int sheetCount = 0; sheetCount < lstdata.Count; sheetCount++)
                {
                    int i = 0;
                    int j = 0;



                    bool b_lstColorIsNotNull = false;
                    Dictionary<int, string> dicSplitCode = new Dictionary<int, string>();
                    List<ICellStyle> lstColor_Cell = new List<ICellStyle>();

                    // Each sheet has its own dictionary. A null or empty entry leaves that sheet
                    // uncoloured, while a null list turns colouring off for all sheets.
                    if (lstColor != null)
                    {
                        dicSplitCode = lstColor[sheetCount];

                        if (dicSplitCode != null && dicSplitCode.Count > 0)
                        {
                            b_lstColorIsNotNull = true;

                            // The 20 palette styles are created again for every coloured sheet, so
                            // each coloured sheet adds 20 more styles to the workbook.
                            ICellStyle cellStyle = workbook.CreateCellStyle();
                            cellStyle.FillForegroundColor = HSSFColor.Aqua.Index;
                            cellStyle.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle);
                            ICellStyle cellStyle2 = workbook.CreateCellStyle();
                            cellStyle2.FillForegroundColor = HSSFColor.Maroon.Index;
                            cellStyle2.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle2);


                            ICellStyle cellStyle3 = workbook.CreateCellStyle();
                            cellStyle3.FillForegroundColor = HSSFColor.LightYellow.Index;
                            cellStyle3.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle3);
                            ICellStyle cellStyle4 = workbook.CreateCellStyle();
                            cellStyle4.FillForegroundColor = HSSFColor.BlueGrey.Index;
                            cellStyle4.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle4);

                            ICellStyle cellStyle5 = workbook.CreateCellStyle();
                            cellStyle5.FillForegroundColor = HSSFColor.BrightGreen.Index;
                            cellStyle5.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle5);
                            ICellStyle cellStyle6 = workbook.CreateCellStyle();
                            cellStyle6.FillForegroundColor = HSSFColor.Brown.Index;
                            cellStyle6.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle6);

                            ICellStyle cellStyle7 = workbook.CreateCellStyle();
                            cellStyle7.FillForegroundColor = HSSFColor.Coral.Index;
                            cellStyle7.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle7);
                            ICellStyle cellStyle8 = workbook.CreateCellStyle();
                            cellStyle8.FillForegroundColor = HSSFColor.CornflowerBlue.Index;
                            cellStyle8.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle8);

                            ICellStyle cellStyle9 = workbook.CreateCellStyle();
                            cellStyle9.FillForegroundColor = HSSFColor.Gold.Index;
                            cellStyle9.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle9);
                            ICellStyle cellStyle10 = workbook.CreateCellStyle();
                            cellStyle10.FillForegroundColor = HSSFColor.Green.Index;
                            cellStyle10.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle10);

                            ICellStyle cellStyle11 = workbook.CreateCellStyle();
                            cellStyle11.FillForegroundColor = HSSFColor.Indigo.Index;
                            cellStyle11.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle11);
                            ICellStyle cellStyle12 = workbook.CreateCellStyle();
                            cellStyle12.FillForegroundColor = HSSFColor.Lavender.Index;
                            cellStyle12.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle12);

                            ICellStyle cellStyle13 = workbook.CreateCellStyle();
                            cellStyle13.FillForegroundColor = HSSFColor.LemonChiffon.Index;
                            cellStyle13.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle13);
                            ICellStyle cellStyle14 = workbook.CreateCellStyle();
                            cellStyle14.FillForegroundColor = HSSFColor.LightBlue.Index;
                            cellStyle14.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle14);

                            ICellStyle cellStyle15 = workbook.CreateCellStyle();
                            cellStyle15.FillForegroundColor = HSSFColor.LightGreen.Index;
                            cellStyle15.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle15);
                            ICellStyle cellStyle16 = workbook.CreateCellStyle();
                            cellStyle16.FillForegroundColor = HSSFColor.LightOrange.Index;
                            cellStyle16.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle16);

                            ICellStyle cellStyle17 = workbook.CreateCellStyle();
                            cellStyle17.FillForegroundColor = HSSFColor.LightTurquoise.Index;
                            cellStyle17.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle17);
                            ICellStyle cellStyle18 = workbook.CreateCellStyle();
                            cellStyle18.FillForegroundColor = HSSFColor.Orange.Index;
                            cellStyle18.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle18);

                            ICellStyle cellStyle19 = workbook.CreateCellStyle();
                            cellStyle19.FillForegroundColor = HSSFColor.Red.Index;
                            cellStyle19.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle19);
                            ICellStyle cellStyle20 = workbook.CreateCellStyle();
                            cellStyle20.FillForegroundColor = HSSFColor.Pink.Index;
                            cellStyle20.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle20);
                        }
                    }





                    DataTable data = lstdata[sheetCount];
                    ISheet sheet = null;
                    string sheetName = lstsheetName[sheetCount];



                    // Sheets are created in list order, so sheet k of the file is lstdata[k].
                    // Names are taken from lstsheetName as given.
                    sheet = workbook.CreateSheet(sheetName);


                    bool b_lstisColumnWritten = lstisColumnWritten[sheetCount];
                    bool b_lstisColumnBlank = lstisColumnBlank[sheetCount];
                    //写入Header
                    if (b_lstisColumnWritten)
                    {
                        if (!b_lstisColumnBlank)
                        {
                            IRow row = sheet.CreateRow(0);
                            for (j = 0; j < data.Columns.Count; ++j)
                            {
                                row.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                            }

                            // Sheet rows restart at 0 on every sheet. Only the counter variable is
                            // shared between sheets.
                            allRowCount = 1;
                        }
                        else
                        {
                            IRow row1, row2;
                            row1 = sheet.CreateRow(0);
                            row2 = sheet.CreateRow(1);
                            for (j = 0; j < data.Columns.Count; ++j)
                            {
                                row1.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                                row2.CreateCell(j).SetCellValue(string.Empty);
                            }
                            allRowCount = 2;
                        }
                    }
                    else
                    {
                        allRowCount = 0;
                    }



                    // Cells are written as text exactly as in the single-table export, with the
                    // same row offsets for the three header modes.
                    for (i = 0; i < data.Rows.Count; ++i)
                    {
                        IRow row = sheet.CreateRow(allRowCount);
                        for (j = 0; j < data.Columns.Count; ++j)
                        {
                            row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());

                            ICell cell = row.GetCell(j);


                            // Same three-row grouping as the single-table export. Coloured cells
                            // from the third column on must hold integer values, or the export
                            // returns -1.
                            if (b_lstColorIsNotNull && j > 1 && (i % 3) == 0)
                            {
                                if (DBNull.Value != data.Rows[i][j] && !string.IsNullOrEmpty(data.Rows[i][j].ToString()))
                                {
                                    int id = Convert.ToInt32(data.Rows[i][j]);
                                    if (dicSplitCode.ContainsKey(id))
                                    {
                                        cell.CellStyle = lstColor_Cell[(Convert.ToInt32(dicSplitCode[id]) - 1) % 20];

                                        if (i == 0)
                                        {
                                            continue;
                                        }
                                        // allRowCount is the current sheet row here, so the two
                                        // rows directly above it on the same sheet receive the
                                        // anchor cell's fill.
                                        ICell cell1 = sheet.GetRow(allRowCount - 1).GetCell(j);
                                        ICell cell2 = sheet.GetRow(allRowCount - 2).GetCell(j);

                                        cell1.CellStyle = cell.CellStyle;
                                        cell2.CellStyle = cell.CellStyle;
                                    }


                                }
                            }
                        }
                        ++allRowCount;
                    }

                }
                // The workbook is written only after every sheet is built, so one failing sheet
                // leaves no partial workbook in the file.
                workbook.Write(fs); //写入到excel
                fs.Close();
                // Closing fs after writing flushes the file and releases its handle.
                return allRowCount;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }
        #endregion


        #region EXCEL转DataTable
        /// <summary>
        /// Reads one sheet into a DataTable of string values. The first row of the sheet, index 0,
        /// decides how many columns are read. Cells to the right of its last cell in later rows are
        /// ignored. Missing cells stay DBNull. Returns null on any error after writing the message
        /// to the console. The file stays open in fs until the next call or Dispose.
        /// </summary>
        public DataTable ExcelToDataTable(bool isFirstRowColumn, string sheetName = null)
        {
            // sheet stays null only when no sheet is found. Then no rows are read and an empty
            // table is returned.
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;
            try
            {
                // Releases the previous call's stream, which may hold this same file, before
                // opening it for reading.
                fs?.Close();
                // FileMode.Open needs an existing file. A missing file throws, and the catch
                // returns null.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // Only the extension is examined here, unlike the exports. IndexOf is
                // case-sensitive, so ".XLSX" or ".XLS" matches neither, and workbook is not
                // assigned by this call.
                if (Path.GetExtension(fileName).IndexOf(".xlsx") >= 0) // 2007版本
                    workbook = new XSSFWorkbook(fs);
                else if (Path.GetExtension(fileName).IndexOf(".xls") >= 0) // 2003版本
                    workbook = new HSSFWorkbook(fs);

                // A sheet name that is not found falls back to the first sheet silently, so the
                // caller cannot tell which sheet was read.
                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    // Row index 0 must exist. If it is absent, firstRow is null, the next line
                    // throws, and the method returns null.
                    IRow firstRow = sheet.GetRow(0);
                    // LastCellNum is one more than the index of the last cell in the row, so a
                    // first row with cells in columns A to D gives 4. This count limits every data
                    // row as well.
                    int cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数

                    if (isFirstRowColumn)
                    {
                        // Data cells are stored at DataTable index j, the sheet column. The header
                        // row should therefore start in column A and have a text cell at every
                        // position, or later rows can address a column that was never added.
                        for (int i = firstRow.FirstCellNum; i < cellCount; ++i)
                        {
                            ICell cell = firstRow.GetCell(i);
                            if (cell != null)
                            {
                                // StringCellValue expects a text cell. A numeric header cell makes
                                // NPOI throw, and the method returns null. Two equal header texts
                                // also throw, because DataTable column names must be unique.
                                string cellValue = cell.StringCellValue;
                                if (cellValue != null)
                                {
                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                            }
                        }
                        // Data starts one row after the first existing row. With the header in row
                        // 0, reading begins at row 1.
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        // Without a header, cellCount unnamed columns are added. DataTable names
                        // them Column1, Column2 and so on, and row 0 is read as data.
                        for (int i = 0; i < cellCount; ++i)
                        {
                            data.Columns.Add();
                        }
                        startRow = sheet.FirstRowNum;
                    }

                    // excel最后一行
                    int endRowNo = sheet.LastRowNum;

                    // LastRowNum is inclusive, hence <=. Rows absent from the sheet are skipped
                    // rather than added empty, so DataTable row positions can differ from sheet
                    // row numbers.
                    for (int i = startRow; i <= endRowNo; ++i)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row != null)
                        {
                            DataRow dataRow = data.NewRow();

                            // Each row starts at its own first cell. A row whose first cell is in
                            // column C leaves columns A and B as DBNull.
                            for (int j = row.FirstCellNum; j < cellCount; ++j)
                            {
                                if (row.GetCell(j) != null)
                                {
                                    // Only numeric cells can become dates. Their text must read as
                                    // a date to IsDateValue, which uses DateTime.Parse with the
                                    // current culture, and must not be plain digits with an
                                    // optional fraction.
                                    if (row.GetCell(j).CellType == CellType.Numeric) // Excel date fix
                                    {
                                        if (IsDateValue(row.GetCell(j).ToString()))
                                        {
                                            if (!IsNumeric(row.GetCell(j).ToString()))
                                            {
                                                // The cell's serial value goes through
                                                // DateTime.FromOADate, and only the date part is
                                                // kept.
                                                DateTime cellValue = DateTime.FromOADate(row.GetCell(j).NumericCellValue);
                                                // Year, month and day are joined with literal
                                                // slashes and no zero padding, so month 3 day 5
                                                // gives ".../3/5". Other readers pad differently.
                                                dataRow[j] = string.Format("{0}/{1}/{2}", cellValue.Year, cellValue.Month, cellValue.Day);
                                            }
                                            else
                                            {
                                                dataRow[j] = row.GetCell(j).ToString();
                                            }
                                        }
                                        else
                                        {
                                            dataRow[j] = row.GetCell(j).ToString();
                                        }
                                    }
                                    else
                                    {
                                        dataRow[j] = row.GetCell(j).ToString();
                                    }
                                }
                            }
                            data.Rows.Add(dataRow);
                        }
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same reading rules as ExcelToDataTable(bool, string), except that a missing cell inside
        /// a row's range becomes an empty string instead of DBNull.
        /// </summary>
        public DataTable ExcelToDataTableNoNull(bool isFirstRowColumn, string sheetName = null)
        {
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;
            try
            {
                fs?.Close();
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (Path.GetExtension(fileName).IndexOf(".xlsx") >= 0) // 2007版本
                    workbook = new XSSFWorkbook(fs);
                else if (Path.GetExtension(fileName).IndexOf(".xls") >= 0) // 2003版本
                    workbook = new HSSFWorkbook(fs);

                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(0);
                    int cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数

                    if (isFirstRowColumn)
                    {
                        for (int i = firstRow.FirstCellNum; i < cellCount; ++i)
                        {
                            ICell cell = firstRow.GetCell(i);
                            if (cell != null)
                            {
                                string cellValue = cell.StringCellValue;
                                if (cellValue != null)
                                {
                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                            }
                        }
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        for (int i = 0; i < cellCount; ++i)
                        {
                            data.Columns.Add();
                        }
                        startRow = sheet.FirstRowNum;
                    }

                    // excel最后一行
                    int endRowNo = sheet.LastRowNum;

                    for (int i = startRow; i <= endRowNo; ++i)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row != null)
                        {
                            DataRow dataRow = data.NewRow();

                            for (int j = row.FirstCellNum; j < cellCount; ++j)
                            {
                                if (row.GetCell(j) != null)
                                {
                                    if (row.GetCell(j).CellType == CellType.Numeric) // Excel date fix
                                    {
                                        if (IsDateValue(row.GetCell(j).ToString()))
                                        {
                                            if (!IsNumeric(row.GetCell(j).ToString()))
                                            {
                                                DateTime cellValue = DateTime.FromOADate(row.GetCell(j).NumericCellValue);
                                                dataRow[j] = string.Format("{0}/{1}/{2}", cellValue.Year, cellValue.Month, cellValue.Day);
                                            }
                                            else
                                            {
                                                dataRow[j] = row.GetCell(j).ToString();
                                            }
                                        }
                                        else
                                        {
                                            dataRow[j] = row.GetCell(j).ToString();
                                        }
                                    }
                                    else
                                    {
                                        dataRow[j] = row.GetCell(j).ToString();
                                    }
                                }
                                else
                                {
                                    // Only cells from the row's FirstCellNum up to cellCount reach
                                    // this branch. Cells to the left of a row's first cell still
                                    // stay DBNull.
                                    dataRow[j] = string.Empty;
                                }
                            }
                            data.Rows.Add(dataRow);
                        }
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads like ExcelToDataTableNoNull, but at most colLen columns, and converted dates come
        /// out zero-padded.
        /// </summary>
        public DataTable ExcelToDataTableNoNullWithCLen(bool isFirstRowColumn, int colLen, string sheetName = null)
        {
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;
            try
            {
                fs?.Close();
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (Path.GetExtension(fileName).IndexOf(".xlsx") >= 0) // 2007版本
                    workbook = new XSSFWorkbook(fs);
                else if (Path.GetExtension(fileName).IndexOf(".xls") >= 0) // 2003版本
                    workbook = new HSSFWorkbook(fs);

                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(0);
                    int cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数

                    // colLen can only lower the column count, never raise it. With colLen 5, a
                    // first row of 8 cells gives 5 columns, and a first row of 3 cells stays at 3.
                    if (colLen < cellCount)
                    {
                        cellCount = colLen;
                    }

                    if (isFirstRowColumn)
                    {
                        for (int i = firstRow.FirstCellNum; i < cellCount; ++i)
                        {
                            ICell cell = firstRow.GetCell(i);
                            if (cell != null)
                            {
                                string cellValue = cell.StringCellValue;
                                if (cellValue != null)
                                {
                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                            }
                        }
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        for (int i = 0; i < cellCount; ++i)
                        {
                            data.Columns.Add();
                        }
                        startRow = sheet.FirstRowNum;
                    }

                    // excel最后一行
                    int endRowNo = sheet.LastRowNum;

                    for (int i = startRow; i <= endRowNo; ++i)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row != null)
                        {
                            DataRow dataRow = data.NewRow();

                            for (int j = row.FirstCellNum; j < cellCount; ++j)
                            {
                                if (row.GetCell(j) != null)
                                {
                                    if (row.GetCell(j).CellType == CellType.Numeric) // Excel date fix
                                    {
                                        // As in the other readers, a numeric cell goes through
                                        // FromOADate only when its text reads as a date and is not
                                        // plain digits with an optional fraction, so a number such
                                        // as "-3" stays a number.
                                        if (IsDateValue(row.GetCell(j).ToString()) && !IsNumeric(row.GetCell(j).ToString()))
                                        {
                                            DateTime cellValue = DateTime.FromOADate(row.GetCell(j).NumericCellValue);
                                            // In the custom format "yyyy/MM/dd", "/" is the
                                            // culture's date separator, not a fixed slash. Month
                                            // and day are always two digits, so month 3 day 5
                                            // gives ".../03/05".
                                            dataRow[j] = cellValue.ToString("yyyy/MM/dd");
                                        }
                                        else
                                        {
                                            dataRow[j] = row.GetCell(j).ToString();
                                        }
                                    }
                                    else
                                    {
                                        dataRow[j] = row.GetCell(j).ToString();
                                    }
                                }
                                else
                                {
                                    dataRow[j] = string.Empty;
                                }
                            }
                            data.Rows.Add(dataRow);
                        }
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads a sheet whose column A is ignored. Sheet column j goes to DataTable column j - 1,
        /// and column C is split into YEAR, MON and DAY. A header is effectively required: without
        /// it no YEAR column exists, and any row with a cell in column C throws, so the method
        /// returns null.
        /// </summary>
        public DataTable ExcelToDataTableDaily(bool isFirstRowColumn, int cloumCount, string sheetName = null)
        {
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;
            try
            {
                fs?.Close();
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (Path.GetExtension(fileName).IndexOf(".xlsx") >= 0) // 2007版本
                    workbook = new XSSFWorkbook(fs);
                else if (Path.GetExtension(fileName).IndexOf(".xls") >= 0) // 2003版本
                    workbook = new HSSFWorkbook(fs);

                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(0);
                    int cellCount = cloumCount; //一行最后一个cell的编号 即总的列数
                    // 9999 means "take the column count from the first row". Any other value is
                    // used as given, so 10 reads sheet columns B to J into nine DataTable columns.
                    if (cloumCount == 9999)
                    {
                        cellCount = firstRow.LastCellNum;
                    }


                    if (isFirstRowColumn)
                    {
                        // Headers start at column B (index 1), matching the j - 1 offset used for
                        // data. A missing or non-text header cell would shift every later column
                        // by one.
                        for (int i = 1; i < cellCount; ++i)
                        {
                            ICell cell = firstRow.GetCell(i);
                            if (cell != null)
                            {
                                string cellValue = cell.StringCellValue;
                                if (cellValue != null)
                                {
                                    // Two header texts are renamed, case-insensitively, before the
                                    // column is created. Every other header keeps its cell text.
                                    if ("WIN_S-2".Equals(cellValue, StringComparison.OrdinalIgnoreCase))
                                    {
                                        cellValue = "WIN_S_2MI_AVG";
                                    }
                                    else if ("WIN_S".Equals(cellValue, StringComparison.OrdinalIgnoreCase))
                                    {
                                        cellValue = "WIN_S_MAX";
                                    }

                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                            }
                        }
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        for (int i = 0; i < cellCount; ++i)
                        {
                            data.Columns.Add();
                        }
                        startRow = sheet.FirstRowNum;
                    }

                    // excel最后一行
                    int endRowNo = sheet.LastRowNum;

                    for (int i = startRow; i <= endRowNo; ++i)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row != null)
                        {
                            DataRow dataRow = data.NewRow();

                            // Data also starts at column B, so the row's own FirstCellNum is not
                            // used here, and cells in column A are never read.
                            for (int j = 1; j < cellCount; ++j)
                            {
                                if (row.GetCell(j) != null)
                                {
                                    // Column C (j = 2) is not copied into its own slot. Its text
                                    // is split instead, so DataTable column 1 keeps DBNull for
                                    // rows where C has a value.
                                    if (j == 2)
                                    {
                                        string time = row.GetCell(j).ToString();
                                        string[] timeField = time.Split(' ');
                                        string ymd = timeField[0];
                                        string[] ymdField = ymd.Split('/');
                                        // The text before the first space is split on "/". "Y/M/D
                                        // h:m" stores Y, M and D in the columns named YEAR, MON
                                        // and DAY. Fewer than three parts, or a header row missing
                                        // any of those names, throws, and the method returns null.
                                        dataRow["YEAR"] = ymdField[0];
                                        dataRow["MON"] = ymdField[1];
                                        dataRow["DAY"] = ymdField[2];
                                    }
                                    else
                                    {
                                        // Shifted by one: sheet column D (j = 3) lands in
                                        // DataTable column 2, the third header read from row 0.
                                        dataRow[j - 1] = row.GetCell(j).ToString();
                                    }
                                }
                                else if (dataRow.IsNull(j - 1))
                                {
                                    // Only a still-empty slot is set to "". This keeps YEAR, MON
                                    // or DAY values written from column C from being overwritten
                                    // when the sheet cell at that slot's position is missing.
                                    dataRow[j - 1] = string.Empty;
                                }
                            }
                            data.Rows.Add(dataRow);
                        }
                    }
                }

                // C_DATETIME is removed only after every row is filled. Removing it earlier would
                // shift the column indexes that dataRow[j - 1] relies on above.
                if (data.Columns.Contains("C_DATETIME"))
                {
                    data.Columns.Remove("C_DATETIME");
                }

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same reading rules as ExcelToDataTableNoNull, with the column count chosen by the
        /// caller. A count above the first row's cells adds header columns only for cells that
        /// exist there.
        /// </summary>
        public DataTable ExcelToDataTable(bool isFirstRowColumn, int cloumCount, string sheetName = null)
        {
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;
            try
            {
                fs?.Close();
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (Path.GetExtension(fileName).IndexOf(".xlsx") >= 0) // 2007版本
                    workbook = new XSSFWorkbook(fs);
                else if (Path.GetExtension(fileName).IndexOf(".xls") >= 0) // 2003版本
                    workbook = new HSSFWorkbook(fs);

                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(0);
                    int cellCount = cloumCount; //一行最后一个cell的编号 即总的列数
                    // Same sentinel as the daily reader: 9999 uses the first row's LastCellNum.
                    // Otherwise cloumCount sets how many columns, from A, are read, so 6 reads A
                    // to F.
                    if (cloumCount == 9999)
                    {
                        cellCount = firstRow.LastCellNum;
                    }


                    if (isFirstRowColumn)
                    {
                        for (int i = firstRow.FirstCellNum; i < cellCount; ++i)
                        {
                            ICell cell = firstRow.GetCell(i);
                            if (cell != null)
                            {
                                string cellValue = cell.StringCellValue;
                                if (cellValue != null)
                                {
                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                            }
                        }
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        for (int i = 0; i < cellCount; ++i)
                        {
                            data.Columns.Add();
                        }
                        startRow = sheet.FirstRowNum;
                    }

                    // excel最后一行
                    int endRowNo = sheet.LastRowNum;

                    for (int i = startRow; i <= endRowNo; ++i)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row != null)
                        {
                            DataRow dataRow = data.NewRow();

                            // Cells before a row's first cell are not visited and stay DBNull,
                            // even though missing cells inside the range become empty strings.
                            for (int j = row.FirstCellNum; j < cellCount; ++j)
                            {
                                if (row.GetCell(j) != null)
                                {
                                    if (row.GetCell(j).CellType == CellType.Numeric) // Excel date fix
                                    {
                                        if (IsDateValue(row.GetCell(j).ToString()))
                                        {
                                            if (!IsNumeric(row.GetCell(j).ToString()))
                                            {
                                                DateTime cellValue = DateTime.FromOADate(row.GetCell(j).NumericCellValue);
                                                dataRow[j] = string.Format("{0}/{1}/{2}", cellValue.Year, cellValue.Month, cellValue.Day);
                                            }
                                            else
                                            {
                                                dataRow[j] = row.GetCell(j).ToString();
                                            }
                                        }
                                        else
                                        {
                                            dataRow[j] = row.GetCell(j).ToString();
                                        }
                                    }
                                    else
                                    {
                                        dataRow[j] = row.GetCell(j).ToString();
                                    }
                                }
                                else
                                {
                                    // A missing cell in range becomes "", so callers can test for
                                    // empty strings instead of DBNull.
                                    dataRow[j] = string.Empty;
                                }
                            }
                            data.Rows.Add(dataRow);
                        }
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads like ExcelToDataTable(bool, int, string), but column B of every row read is taken
        /// as a date serial and formatted, while all other cells are kept as their text.
        /// </summary>
        public DataTable ExcelToDataTableDailyNew(bool isFirstRowColumn, int cloumCount, string sheetName = null)
        {
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;
            try
            {
                fs?.Close();
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (Path.GetExtension(fileName).IndexOf(".xlsx") >= 0) // 2007版本
                    workbook = new XSSFWorkbook(fs);
                else if (Path.GetExtension(fileName).IndexOf(".xls") >= 0) // 2003版本
                    workbook = new HSSFWorkbook(fs);

                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(0);
                    int cellCount = cloumCount; //一行最后一个cell的编号 即总的列数
                    if (cloumCount == 9999)
                    {
                        cellCount = firstRow.LastCellNum;
                    }


                    if (isFirstRowColumn)
                    {
                        for (int i = firstRow.FirstCellNum; i < cellCount; ++i)
                        {
                            ICell cell = firstRow.GetCell(i);
                            if (cell != null)
                            {
                                string cellValue = cell.StringCellValue;
                                if (cellValue != null)
                                {
                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                            }
                        }
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        for (int i = 0; i < cellCount; ++i)
                        {
                            data.Columns.Add();
                        }
                        startRow = sheet.FirstRowNum;
                    }

                    // excel最后一行
                    int endRowNo = sheet.LastRowNum;

                    for (int i = startRow; i <= endRowNo; ++i)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row != null)
                        {
                            DataRow dataRow = data.NewRow();

                            for (int j = row.FirstCellNum; j < cellCount; ++j)
                            {
                                if (row.GetCell(j) != null)
                                {
                                    // Column B (j = 1) must hold a numeric cell in every row read,
                                    // the header row too when isFirstRowColumn is false.
                                    // NumericCellValue on a text cell throws, and the whole read
                                    // returns null.
                                    if (j == 1)
                                    {
                                        // In "yyyy-MM-dd" the hyphens are literal, so the result
                                        // is fixed, such as "...-03-05", whatever the culture's
                                        // date separator.
                                        dataRow[j] = DateTime.FromOADate(row.GetCell(j).NumericCellValue).ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        dataRow[j] = row.GetCell(j).ToString();
                                    }
                                }
                                else
                                {
                                    dataRow[j] = string.Empty;
                                }
                            }
                            data.Rows.Add(dataRow);
                        }
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }

        /// <param name="dcList">要求：添加列的数据类型！</param>
        public DataTable ExcelToDataTable(bool isFirstRowColumn, DataColumnCollection dcList, int rowNum = -1, string sheetName = null)
        {
            // dcList supplies the column names and types, so this reader never reads header names.
            // A null dcList throws here, before the try, instead of returning null.
            ISheet sheet = null;
            DataTable data = new DataTable();

            // New DataColumn objects are created with the same name and DataType, because a column
            // already owned by another table cannot be added to this one.
            foreach (DataColumn col in dcList)
            {
                data.Columns.Add(new DataColumn(col.ColumnName, col.DataType));
            }

            int startRow = 0;
            try
            {
                fs?.Close();
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (Path.GetExtension(fileName).IndexOf(".xlsx") >= 0) // 2007版本
                    workbook = new XSSFWorkbook(fs);
                else if (Path.GetExtension(fileName).IndexOf(".xls") >= 0) // 2003版本
                    workbook = new HSSFWorkbook(fs);

                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }

                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(0);
                    // The first row is used only for its cell count, which limits how many columns
                    // of each data row are read.
                    int cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数

                    // With isFirstRowColumn true, the first row is skipped as a header. Otherwise
                    // it is read as data.
                    if (isFirstRowColumn)
                    {
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        startRow = sheet.FirstRowNum;
                    }

                    // excel最后一行
                    int endRowNo = sheet.LastRowNum;

                    for (int i = startRow; i <= endRowNo; ++i)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row != null)
                        {
                            DataRow dataRow = data.NewRow();

                            for (int j = row.FirstCellNum; j < cellCount; ++j)
                            {
                                if (row.GetCell(j) != null)
                                {
                                    // The cell's text is assigned to a typed column. DataRow
                                    // converts it to the column's DataType, so text such as "abc"
                                    // in an Int32 column throws and the read returns null. A row
                                    // wider than dcList also throws. Missing cells stay DBNull.
                                    dataRow[j] = row.GetCell(j).ToString();
                                }
                            }
                            data.Rows.Add(dataRow);
                        }
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return null;
            }
        }
        #endregion



        /// <summary>
        /// Public entry of the dispose pattern. After it, the last stream is closed and fs is null.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true when called from Dispose(). Since this class declares no finalizer, a
        /// false value can come only from a derived class.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless: only the first one closes the
            // stream.
            if (!disposed)
            {
                if (disposing)
                {
                    // fs may be null when no method ran, or may hold an already-closed stream from
                    // an export. Closing a FileStream again has no further effect.
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
                // fs is cleared and the flag set even when disposing is false, so a later
                // Dispose() does not touch the stream again.
                fs = null;
                disposed = true;
            }
        }

        #region 扩展
        /// <summary>
        /// Like DataTablesToExcel, but the tables come in numbered groups and colours span seven
        /// rows. Every dictionary must have keys 0 to Count - 1 of dicdata, since entries are
        /// fetched by the loop counter. A gap throws KeyNotFoundException, and the export returns
        /// -1.
        /// </summary>
        public int DataTablesToExcelSplitDesignDetail(Dictionary<int, List<DataTable>> dicdata, Dictionary<int, List<string>> dicsheetName, Dictionary<int, List<bool>> dicisColumnWritten, Dictionary<int, List<bool>> dicisColumnBlank, Dictionary<int, List<Dictionary<int, string>>> dicColor = null)
        {
            fs?.Close();
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本
                workbook = new HSSFWorkbook();

            try
            {
                if (workbook == null)
                {
                    return -1;
                }

                int allRowCount = 0;

                // All groups write into the same workbook, one sheet per table, so sheet names
                // must differ across all groups, not just within one.
                for (int detailcount = 0; detailcount < dicdata.Count; detailcount++)
                {

                    List<DataTable> lstdata = dicdata[detailcount];
                    // dicColor may be null as a whole. When it is given, it needs an entry for
                    // every group, holding one dictionary per table of that group or null.
                    List<Dictionary<int, string>> lstColor = dicColor != null ? dicColor[detailcount] : null;

                    List<string> lstsheetName = dicsheetName[detailcount];
                    List<bool> lstisColumnWritten = dicisColumnWritten[detailcount];
                    List<bool> lstisColumnBlank = dicisColumnBlank[detailcount];
                    // Within a group the lists are parallel, as in DataTablesToExcel: entry
                    // sheetCount of each list belongs to lstdata[sheetCount].
                    for (int sheetCount = 0; sheetCount < lstdata.Count; sheetCount++)
                    {
                        int i = 0;
                        int j = 0;



                        bool b_lstColorIsNotNull = false;
                        Dictionary<int, string> dicSplitCode = new Dictionary<int, string>();
                        List<ICellStyle> lstColor_Cell = new List<ICellStyle>();

                        // Colouring is per sheet. A sheet whose dictionary is null or empty gets
                        // no palette styles and no fills.
                        if (lstColor != null)
                        {
                            dicSplitCode = lstColor[sheetCount];

                            if (dicSplitCode != null && dicSplitCode.Count > 0)
                            {
                                b_lstColorIsNotNull = true;

                                ICellStyle cellStyle = workbook.CreateCellStyle();
                                cellStyle.FillForegroundColor = HSSFColor.Aqua.Index;
                                cellStyle.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle);
                                ICellStyle cellStyle2 = workbook.CreateCellStyle();
                                cellStyle2.FillForegroundColor = HSSFColor.Maroon.Index;
                                cellStyle2.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle2);


                                ICellStyle cellStyle3 = workbook.CreateCellStyle();
                                cellStyle3.FillForegroundColor = HSSFColor.LightYellow.Index;
                                cellStyle3.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle3);
                                ICellStyle cellStyle4 = workbook.CreateCellStyle();
                                cellStyle4.FillForegroundColor = HSSFColor.BlueGrey.Index;
                                cellStyle4.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle4);

                                ICellStyle cellStyle5 = workbook.CreateCellStyle();
                                cellStyle5.FillForegroundColor = HSSFColor.BrightGreen.Index;
                                cellStyle5.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle5);
                                ICellStyle cellStyle6 = workbook.CreateCellStyle();
                                cellStyle6.FillForegroundColor = HSSFColor.Brown.Index;
                                cellStyle6.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle6);

                                ICellStyle cellStyle7 = workbook.CreateCellStyle();
                                cellStyle7.FillForegroundColor = HSSFColor.Coral.Index;
                                cellStyle7.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle7);
                                ICellStyle cellStyle8 = workbook.CreateCellStyle();
                                cellStyle8.FillForegroundColor = HSSFColor.CornflowerBlue.Index;
                                cellStyle8.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle8);

                                ICellStyle cellStyle9 = workbook.CreateCellStyle();
                                cellStyle9.FillForegroundColor = HSSFColor.Gold.Index;
                                cellStyle9.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle9);
                                ICellStyle cellStyle10 = workbook.CreateCellStyle();
                                cellStyle10.FillForegroundColor = HSSFColor.Green.Index;
                                cellStyle10.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle10);

                                ICellStyle cellStyle11 = workbook.CreateCellStyle();
                                cellStyle11.FillForegroundColor = HSSFColor.Indigo.Index;
                                cellStyle11.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle11);
                                ICellStyle cellStyle12 = workbook.CreateCellStyle();
                                cellStyle12.FillForegroundColor = HSSFColor.Lavender.Index;
                                cellStyle12.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle12);

                                ICellStyle cellStyle13 = workbook.CreateCellStyle();
                                cellStyle13.FillForegroundColor = HSSFColor.LemonChiffon.Index;
                                cellStyle13.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle13);
                                ICellStyle cellStyle14 = workbook.CreateCellStyle();
                                cellStyle14.FillForegroundColor = HSSFColor.LightBlue.Index;
                                cellStyle14.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle14);

                                ICellStyle cellStyle15 = workbook.CreateCellStyle();
                                cellStyle15.FillForegroundColor = HSSFColor.LightGreen.Index;
                                cellStyle15.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle15);
                                ICellStyle cellStyle16 = workbook.CreateCellStyle();
                                cellStyle16.FillForegroundColor = HSSFColor.LightOrange.Index;
                                cellStyle16.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle16);

                                ICellStyle cellStyle17 = workbook.CreateCellStyle();
                                cellStyle17.FillForegroundColor = HSSFColor.LightTurquoise.Index;
                                cellStyle17.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle17);
                                ICellStyle cellStyle18 = workbook.CreateCellStyle();
                                cellStyle18.FillForegroundColor = HSSFColor.Orange.Index;
                                cellStyle18.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle18);

                                ICellStyle cellStyle19 = workbook.CreateCellStyle();
                                cellStyle19.FillForegroundColor = HSSFColor.Red.Index;
                                cellStyle19.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle19);
                                ICellStyle cellStyle20 = workbook.CreateCellStyle();
                                cellStyle20.FillForegroundColor = HSSFColor.Pink.Index;
                                cellStyle20.FillPattern = FillPattern.SolidForeground;
                                lstColor_Cell.Add(cellStyle20);
                            }
                        }





                        DataTable data = lstdata[sheetCount];
                        ISheet sheet = null;
                        string sheetName = lstsheetName[sheetCount];



                        sheet = workbook.CreateSheet(sheetName);


                        bool b_lstisColumnWritten = lstisColumnWritten[sheetCount];
                        bool b_lstisColumnBlank = lstisColumnBlank[sheetCount];
                        //写入Header
                        if (b_lstisColumnWritten)
                        {
                            if (!b_lstisColumnBlank)
                            {
                                IRow row = sheet.CreateRow(0);
                                for (j = 0; j < data.Columns.Count; ++j)
                                {
                                    row.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                                }

                                // The row counter restarts on each sheet. The value returned at
                                // the end is the last sheet's row count.
                                allRowCount = 1;
                            }
                            else
                            {
                                IRow row1, row2;
                                row1 = sheet.CreateRow(0);
                                row2 = sheet.CreateRow(1);
                                for (j = 0; j < data.Columns.Count; ++j)
                                {
                                    row1.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                                    row2.CreateCell(j).SetCellValue(string.Empty);
                                }
                                allRowCount = 2;
                            }
                        }
                        else
                        {
                            allRowCount = 0;
                        }



                        for (i = 0; i < data.Rows.Count; ++i)
                        {
                            IRow row = sheet.CreateRow(allRowCount);
                            for (j = 0; j < data.Columns.Count; ++j)
                            {
                                row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());

                                ICell cell = row.GetCell(j);


                                // Groups here are seven rows high. Colouring is decided on every
                                // seventh data row (i = 0, 7, 14, ...), and the fill is copied to
                                // the same column in the six sheet rows above. Palette selection
                                // works as elsewhere: group "8" gives index 7, CornflowerBlue.
                                // The first data row has no data rows above it to share it.
                                if (b_lstColorIsNotNull && j > 1 && (i % 7) == 0)//横着6个要划分
                                {
                                    if (DBNull.Value != data.Rows[i][j] && !string.IsNullOrEmpty(data.Rows[i][j].ToString()))
                                    {
                                        int id = Convert.ToInt32(data.Rows[i][j]);
                                        if (dicSplitCode.ContainsKey(id))
                                        {
                                            cell.CellStyle = lstColor_Cell[(Convert.ToInt32(dicSplitCode[id]) - 1) % 20];

                                            if (i == 0)
                                            {
                                                continue;
                                            }
                                            // Worked case with a one-row header: data row i = 7
                                            // sits at sheet row 8, so sheet rows 7 to 2, which are
                                            // data rows 6 to 1, take its fill, and data rows 1 to
                                            // 7 share one colour.
                                            ICell cell1 = sheet.GetRow(allRowCount - 1).GetCell(j);//6个要划分
                                            ICell cell2 = sheet.GetRow(allRowCount - 2).GetCell(j);
                                            ICell cell3 = sheet.GetRow(allRowCount - 3).GetCell(j);
                                            ICell cell4 = sheet.GetRow(allRowCount - 4).GetCell(j);
                                            ICell cell5 = sheet.GetRow(allRowCount - 5).GetCell(j);
                                            ICell cell6 = sheet.GetRow(allRowCount - 6).GetCell(j);

                                            cell1.CellStyle = cell.CellStyle;
                                            cell2.CellStyle = cell.CellStyle;
                                            cell3.CellStyle = cell.CellStyle;//划分
                                            cell4.CellStyle = cell.CellStyle;
                                            cell5.CellStyle = cell.CellStyle;//划分
                                            cell6.CellStyle = cell.CellStyle;

                                        }


                                    }
                                }
                            }
                            ++allRowCount;
                        }

                    }
                }

                workbook.Write(fs); //写入到excel
                fs.Close();
                // Returns the row count of the last sheet of the last group, or 0 when no tables
                // are given.
                return allRowCount;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Writes one DataTable like DataTableToExcel, but columns from index numcol on are written
        /// as numbers rounded to four decimals. Header, bold and colour handling are the same, and
        /// the return value is the sheet row count.
        /// </summary>
        public int DataTableToExcelPZSYQY(DataTable data, string sheetName, bool isColumnWritten, bool isColumnBlank = false, Dictionary<int, string> dicSplitCode = null, bool isHeadBold = false, int numcol = -1)
        {
            int i = 0;
            int j = 0;
            int count = 0;
            ISheet sheet = null;

            List<ICellStyle> lstColor = new List<ICellStyle>();
            bool b_lstColorIsNotNull = false;

            fs?.Close();
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);

            if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本
                workbook = new HSSFWorkbook();

            if (workbook == null)
            {
                fs.Close();
                return -1;
            }

            ICellStyle cellStyle_Head = workbook.CreateCellStyle();
            IFont boldFont = workbook.CreateFont();
            boldFont.Boldweight = (short)FontBoldWeight.Bold;
            cellStyle_Head.SetFont(boldFont);

            if (dicSplitCode != null && dicSplitCode.Count > 0)
            {
                b_lstColorIsNotNull = true;

                ICellStyle cellStyle = workbook.CreateCellStyle();
                cellStyle.FillForegroundColor = HSSFColor.Aqua.Index;
                cellStyle.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle);
                ICellStyle cellStyle2 = workbook.CreateCellStyle();
                cellStyle2.FillForegroundColor = HSSFColor.Maroon.Index;
                cellStyle2.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle2);


                ICellStyle cellStyle3 = workbook.CreateCellStyle();
                cellStyle3.FillForegroundColor = HSSFColor.LightYellow.Index;
                cellStyle3.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle3);
                ICellStyle cellStyle4 = workbook.CreateCellStyle();
                cellStyle4.FillForegroundColor = HSSFColor.BlueGrey.Index;
                cellStyle4.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle4);

                ICellStyle cellStyle5 = workbook.CreateCellStyle();
                cellStyle5.FillForegroundColor = HSSFColor.BrightGreen.Index;
                cellStyle5.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle5);
                ICellStyle cellStyle6 = workbook.CreateCellStyle();
                cellStyle6.FillForegroundColor = HSSFColor.Brown.Index;
                cellStyle6.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle6);

                ICellStyle cellStyle7 = workbook.CreateCellStyle();
                cellStyle7.FillForegroundColor = HSSFColor.Coral.Index;
                cellStyle7.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle7);
                ICellStyle cellStyle8 = workbook.CreateCellStyle();
                cellStyle8.FillForegroundColor = HSSFColor.CornflowerBlue.Index;
                cellStyle8.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle8);

                ICellStyle cellStyle9 = workbook.CreateCellStyle();
                cellStyle9.FillForegroundColor = HSSFColor.Gold.Index;
                cellStyle9.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle9);
                ICellStyle cellStyle10 = workbook.CreateCellStyle();
                cellStyle10.FillForegroundColor = HSSFColor.Green.Index;
                cellStyle10.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle10);

                ICellStyle cellStyle11 = workbook.CreateCellStyle();
                cellStyle11.FillForegroundColor = HSSFColor.Indigo.Index;
                cellStyle11.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle11);
                ICellStyle cellStyle12 = workbook.CreateCellStyle();
                cellStyle12.FillForegroundColor = HSSFColor.Lavender.Index;
                cellStyle12.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle12);

                ICellStyle cellStyle13 = workbook.CreateCellStyle();
                cellStyle13.FillForegroundColor = HSSFColor.LemonChiffon.Index;
                cellStyle13.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle13);
                ICellStyle cellStyle14 = workbook.CreateCellStyle();
                cellStyle14.FillForegroundColor = HSSFColor.LightBlue.Index;
                cellStyle14.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle14);

                ICellStyle cellStyle15 = workbook.CreateCellStyle();
                cellStyle15.FillForegroundColor = HSSFColor.LightGreen.Index;
                cellStyle15.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle15);
                ICellStyle cellStyle16 = workbook.CreateCellStyle();
                cellStyle16.FillForegroundColor = HSSFColor.LightOrange.Index;
                cellStyle16.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle16);

                ICellStyle cellStyle17 = workbook.CreateCellStyle();
                cellStyle17.FillForegroundColor = HSSFColor.LightTurquoise.Index;
                cellStyle17.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle17);
                ICellStyle cellStyle18 = workbook.CreateCellStyle();
                cellStyle18.FillForegroundColor = HSSFColor.Orange.Index;
                cellStyle18.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle18);

                ICellStyle cellStyle19 = workbook.CreateCellStyle();
                cellStyle19.FillForegroundColor = HSSFColor.Red.Index;
                cellStyle19.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle19);
                ICellStyle cellStyle20 = workbook.CreateCellStyle();
                cellStyle20.FillForegroundColor = HSSFColor.Pink.Index;
                cellStyle20.FillPattern = FillPattern.SolidForeground;
                lstColor.Add(cellStyle20);
            }

            try
            {
                if (workbook != null)
                {
                    sheet = workbook.CreateSheet(sheetName);
                }
                else
                {
                    return -1;
                }

                if (isColumnWritten == true) //写入DataTable的列名
                {
                    if (!isColumnBlank)
                    {
                        IRow row = sheet.CreateRow(0);
                        for (j = 0; j < data.Columns.Count; ++j)
                        {
                            row.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);

                            if (isHeadBold)
                            {
                                row.Cells[j].CellStyle = cellStyle_Head;
                            }
                        }

                        count = 1;
                    }
                    else
                    {
                        IRow row1, row2;
                        row1 = sheet.CreateRow(0);
                        row2 = sheet.CreateRow(1);
                        for (j = 0; j < data.Columns.Count; ++j)
                        {
                            row1.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);

                            if (isHeadBold)
                            {
                                row1.Cells[j].CellStyle = cellStyle_Head;
                            }

                            row2.CreateCell(j).SetCellValue(string.Empty);
                        }
                        count = 2;
                    }
                }
                else
                {
                    count = 0;
                }

                for (i = 0; i < data.Rows.Count; ++i)
                {
                    IRow row = sheet.CreateRow(count);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        // Columns from index numcol on are written as numeric cells, and with the
                        // default -1 every column qualifies. Each such value must convert to
                        // decimal. An empty or DBNull value yields "" and is written as an empty
                        // text cell.
                        if (j >= numcol && !string.IsNullOrEmpty(data.Rows[i][j].ToString()))
                        {
                            // Math.Round on a decimal uses banker's rounding by default, so
                            // 1.23455 gives 1.2346 and 1.23445 gives 1.2344. The text is parsed
                            // with the current culture. Text that is not a number throws, and the
                            // export returns -1.
                            decimal rounded = Math.Round(Convert.ToDecimal(data.Rows[i][j].ToString()), 4);  //保留四位小数 
                            // The rounded decimal is stored as a double, because NPOI numeric
                            // cells hold doubles. The cell is created as Numeric, so Excel can sum
                            // and sort it.
                            row.CreateCell(j, NPOI.SS.UserModel.CellType.Numeric).SetCellValue(Convert.ToDouble(rounded));
                        }
                        else
                        {
                            row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());

                        }

                        ICell cell = row.GetCell(j);


                        // Colouring looks at the raw DataTable value, not the rounded number just
                        // written. Coloured values must still convert to Int32, so "3.5" in a
                        // coloured column throws.
                        if (b_lstColorIsNotNull && j > 1 && (i % 3) == 0)
                        {
                            if (DBNull.Value != data.Rows[i][j] && !string.IsNullOrEmpty(data.Rows[i][j].ToString()))
                            {
                                int id = Convert.ToInt32(data.Rows[i][j]);
                                if (dicSplitCode.ContainsKey(id))
                                {
                                    cell.CellStyle = lstColor[(Convert.ToInt32(dicSplitCode[id]) - 1) % 20];

                                    if (i == 0)
                                    {
                                        continue;
                                    }
                                    ICell cell1 = sheet.GetRow(count - 1).GetCell(j);
                                    ICell cell2 = sheet.GetRow(count - 2).GetCell(j);

                                    cell1.CellStyle = cell.CellStyle;
                                    cell2.CellStyle = cell.CellStyle;
                                }


                            }
                        }
                    }
                    ++count;
                }
                workbook.Write(fs); //写入到excel
                fs.Dispose();
                fs.Close();

                return count;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Writes one DataTable with per-column cell types looked up in dtColType, which needs
        /// NAME, TYPE and ISDECIMAL columns. Columns not listed there, and all values when TYPE is
        /// not 2, are written as text. There is no blank header option and no colouring.
        /// </summary>
        public int DataTableToExcelFormat(DataTable data, string sheetName, DataTable dtColType, bool isColumnWritten = true)
        {
            int i = 0;
            int j = 0;
            int count = 0;
            ISheet sheet = null;

            List<ICellStyle> lstColor = new List<ICellStyle>();

            fs?.Close();
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);


            if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本
                workbook = new HSSFWorkbook();

            try
            {
                if (workbook != null)
                {
                    sheet = workbook.CreateSheet(sheetName);
                }
                else
                {
                    return -1;
                }

                // Only a single header row is possible here, so data starts at sheet row 1 with a
                // header and 0 without.
                if (isColumnWritten == true) //写入DataTable的列名
                {
                    IRow row = sheet.CreateRow(0);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        row.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                    }

                    count = 1;
                }
                else
                {
                    count = 0;
                }

                for (i = 0; i < data.Rows.Count; ++i)
                {
                    IRow row = sheet.CreateRow(count);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        // The type row is looked up by column name for every cell, so every row of
                        // a column gets the same handling.
                        string colname = data.Columns[j].ColumnName;
                        // Single quotes are doubled because DataTable.Select uses quoted string
                        // literals. A column named a'b becomes the filter NAME = 'a''b'.
                        DataRow[] dr = dtColType.Select(string.Format("NAME = '{0}'", colname.Replace("'", "''")));
                        if (dr == null || dr.Length <= 0)
                        {
                            row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                        }
                        else
                        {
                            // If several rows share a NAME, the first one returned by Select
                            // decides. TYPE must convert to Int32, or the export returns -1.
                            int type = Convert.ToInt32(dr[0]["TYPE"]);

                            // Only TYPE 2 leads to numeric cells. Every other TYPE value writes
                            // the value's text.
                            if (type != 2)
                            {
                                row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                            }
                            else
                            {
                                // ISDECIMAL is read only for TYPE 2 columns, and it must convert
                                // to Int32 there.
                                int isDecimal = Convert.ToInt32(dr[0]["ISDECIMAL"]);
                                // Empty or DBNull values in numeric columns become empty text
                                // cells, since there is no number to write.
                                if (string.IsNullOrEmpty(data.Rows[i][j].ToString()))
                                {
                                    row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                                }
                                else
                                {
                                    // ISDECIMAL 1 writes every value as a double. Any other value
                                    // lets the value's text decide between double and int.
                                    if (isDecimal == 1)
                                    {
                                        row.CreateCell(j, NPOI.SS.UserModel.CellType.Numeric).SetCellValue(Convert.ToDouble(data.Rows[i][j]));
                                    }
                                    else
                                    {
                                        //带小数点的一定要保留： 例如 1.0 1.300 这个为了可以看到，实际运行显示会再次格式化
                                        if (IsDic(data.Rows[i][j].ToString()))
                                        {
                                            // Text with a decimal point and digits on both sides,
                                            // such as "1.300", goes to double. Without a format,
                                            // the cell then shows it as 1.3.
                                            row.CreateCell(j, NPOI.SS.UserModel.CellType.Numeric).SetCellValue(Convert.ToDouble(data.Rows[i][j]));
                                        }
                                        else
                                        {
                                            // Whole numbers go through Convert.ToInt32. A value
                                            // outside the Int32 range, or text that is not a whole
                                            // number, throws, and the export returns -1.
                                            row.CreateCell(j, NPOI.SS.UserModel.CellType.Numeric).SetCellValue(Convert.ToInt32(data.Rows[i][j]));
                                        }
                                    }
                                }

                            }

                        }


                    }

                    ++count;
                }






                workbook.Write(fs); //写入到excel
                fs.Dispose();
                fs.Close();

                // Return value as in DataTableToExcel: data rows plus one when the header is
                // written.
                return count;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Combines DataTablesToExcel and DataTableToExcelFormat. Each sheet gets typed cells from
        /// lstCols[sheetCount], then the three-row colouring from lstColor. lstCols must be
        /// non-null and parallel to lstdata.
        /// </summary>
        public int DataTablesToExcelFormat(List<DataTable> lstdata, List<string> lstsheetName, List<bool> lstisColumnWritten, List<bool> lstisColumnBlank, List<DataTable> lstCols, List<Dictionary<int, string>> lstColor = null)
        {
            fs?.Close();
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本
                workbook = new HSSFWorkbook();

            try
            {
                if (workbook == null)
                {
                    return -1;
                }

                int allRowCount = 0;

                // Sheets, headers and the returned count (the last sheet's rows) follow
                // DataTablesToExcel.
                for (int sheetCount = 0; sheetCount < lstdata.Count; sheetCount++)
                {
                    int i = 0;
                    int j = 0;



                    bool b_lstColorIsNotNull = false;
                    Dictionary<int, string> dicSplitCode = new Dictionary<int, string>();
                    List<ICellStyle> lstColor_Cell = new List<ICellStyle>();

                    if (lstColor != null)
                    {
                        dicSplitCode = lstColor[sheetCount];

                        if (dicSplitCode != null && dicSplitCode.Count > 0)
                        {
                            b_lstColorIsNotNull = true;

                            ICellStyle cellStyle = workbook.CreateCellStyle();
                            cellStyle.FillForegroundColor = HSSFColor.Aqua.Index;
                            cellStyle.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle);
                            ICellStyle cellStyle2 = workbook.CreateCellStyle();
                            cellStyle2.FillForegroundColor = HSSFColor.Maroon.Index;
                            cellStyle2.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle2);


                            ICellStyle cellStyle3 = workbook.CreateCellStyle();
                            cellStyle3.FillForegroundColor = HSSFColor.LightYellow.Index;
                            cellStyle3.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle3);
                            ICellStyle cellStyle4 = workbook.CreateCellStyle();
                            cellStyle4.FillForegroundColor = HSSFColor.BlueGrey.Index;
                            cellStyle4.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle4);

                            ICellStyle cellStyle5 = workbook.CreateCellStyle();
                            cellStyle5.FillForegroundColor = HSSFColor.BrightGreen.Index;
                            cellStyle5.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle5);
                            ICellStyle cellStyle6 = workbook.CreateCellStyle();
                            cellStyle6.FillForegroundColor = HSSFColor.Brown.Index;
                            cellStyle6.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle6);

                            ICellStyle cellStyle7 = workbook.CreateCellStyle();
                            cellStyle7.FillForegroundColor = HSSFColor.Coral.Index;
                            cellStyle7.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle7);
                            ICellStyle cellStyle8 = workbook.CreateCellStyle();
                            cellStyle8.FillForegroundColor = HSSFColor.CornflowerBlue.Index;
                            cellStyle8.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle8);

                            ICellStyle cellStyle9 = workbook.CreateCellStyle();
                            cellStyle9.FillForegroundColor = HSSFColor.Gold.Index;
                            cellStyle9.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle9);
                            ICellStyle cellStyle10 = workbook.CreateCellStyle();
                            cellStyle10.FillForegroundColor = HSSFColor.Green.Index;
                            cellStyle10.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle10);

                            ICellStyle cellStyle11 = workbook.CreateCellStyle();
                            cellStyle11.FillForegroundColor = HSSFColor.Indigo.Index;
                            cellStyle11.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle11);
                            ICellStyle cellStyle12 = workbook.CreateCellStyle();
                            cellStyle12.FillForegroundColor = HSSFColor.Lavender.Index;
                            cellStyle12.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle12);

                            ICellStyle cellStyle13 = workbook.CreateCellStyle();
                            cellStyle13.FillForegroundColor = HSSFColor.LemonChiffon.Index;
                            cellStyle13.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle13);
                            ICellStyle cellStyle14 = workbook.CreateCellStyle();
                            cellStyle14.FillForegroundColor = HSSFColor.LightBlue.Index;
                            cellStyle14.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle14);

                            ICellStyle cellStyle15 = workbook.CreateCellStyle();
                            cellStyle15.FillForegroundColor = HSSFColor.LightGreen.Index;
                            cellStyle15.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle15);
                            ICellStyle cellStyle16 = workbook.CreateCellStyle();
                            cellStyle16.FillForegroundColor = HSSFColor.LightOrange.Index;
                            cellStyle16.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle16);

                            ICellStyle cellStyle17 = workbook.CreateCellStyle();
                            cellStyle17.FillForegroundColor = HSSFColor.LightTurquoise.Index;
                            cellStyle17.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle17);
                            ICellStyle cellStyle18 = workbook.CreateCellStyle();
                            cellStyle18.FillForegroundColor = HSSFColor.Orange.Index;
                            cellStyle18.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle18);

                            ICellStyle cellStyle19 = workbook.CreateCellStyle();
                            cellStyle19.FillForegroundColor = HSSFColor.Red.Index;
                            cellStyle19.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle19);
                            ICellStyle cellStyle20 = workbook.CreateCellStyle();
                            cellStyle20.FillForegroundColor = HSSFColor.Pink.Index;
                            cellStyle20.FillPattern = FillPattern.SolidForeground;
                            lstColor_Cell.Add(cellStyle20);
                        }
                    }





                    DataTable data = lstdata[sheetCount];
                    ISheet sheet = null;
                    string sheetName = lstsheetName[sheetCount];



                    sheet = workbook.CreateSheet(sheetName);


                    bool b_lstisColumnWritten = lstisColumnWritten[sheetCount];
                    bool b_lstisColumnBlank = lstisColumnBlank[sheetCount];
                    // Each sheet has its own type table, looked up by column name as in
                    // DataTableToExcelFormat.
                    DataTable dtColType = lstCols[sheetCount];
                    //写入Header
                    if (b_lstisColumnWritten)
                    {
                        if (!b_lstisColumnBlank)
                        {
                            IRow row = sheet.CreateRow(0);
                            for (j = 0; j < data.Columns.Count; ++j)
                            {
                                row.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                            }

                            allRowCount = 1;
                        }
                        else
                        {
                            IRow row1, row2;
                            row1 = sheet.CreateRow(0);
                            row2 = sheet.CreateRow(1);
                            for (j = 0; j < data.Columns.Count; ++j)
                            {
                                row1.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                                row2.CreateCell(j).SetCellValue(string.Empty);
                            }
                            allRowCount = 2;
                        }
                    }
                    else
                    {
                        allRowCount = 0;
                    }



                    for (i = 0; i < data.Rows.Count; ++i)
                    {
                        IRow row = sheet.CreateRow(allRowCount);
                        for (j = 0; j < data.Columns.Count; ++j)
                        {
                            string colname = data.Columns[j].ColumnName;
                            // Same quote doubling for the DataTable.Select filter as in the
                            // single-table typed export.
                            DataRow[] dr = dtColType.Select(string.Format("NAME = '{0}'", colname.Replace("'", "''")));
                            if (dr == null || dr.Length <= 0)
                            {
                                row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                            }
                            else
                            {
                                int type = Convert.ToInt32(dr[0]["TYPE"]);

                                if (type != 2)
                                {
                                    row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                                }
                                else
                                {
                                    int isDecimal = Convert.ToInt32(dr[0]["ISDECIMAL"]);
                                    if (string.IsNullOrEmpty(data.Rows[i][j].ToString()))
                                    {
                                        row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                                    }
                                    else
                                    {
                                        if (isDecimal == 1)
                                        {
                                            row.CreateCell(j, NPOI.SS.UserModel.CellType.Numeric).SetCellValue(Convert.ToDouble(data.Rows[i][j]));
                                        }
                                        else
                                        {
                                            //带小数点的一定要保留： 例如 1.0 1.300 这个为了可以看到，实际运行显示会再次格式化
                                            if (IsDic(data.Rows[i][j].ToString()))
                                            {
                                                row.CreateCell(j, NPOI.SS.UserModel.CellType.Numeric).SetCellValue(Convert.ToDouble(data.Rows[i][j]));
                                            }
                                            else
                                            {
                                                row.CreateCell(j, NPOI.SS.UserModel.CellType.Numeric).SetCellValue(Convert.ToInt32(data.Rows[i][j]));
                                            }
                                        }
                                    }
                                }

                            }
                            // The cell is fetched after the type branch has created it, so the
                            // fill applies to whichever cell type was written.
                            ICell cell = row.GetCell(j);


                            // Colour rules match DataTablesToExcel: third column on, every third
                            // data row, copied to the two rows above it.
                            if (b_lstColorIsNotNull && j > 1 && (i % 3) == 0)
                            {
                                if (DBNull.Value != data.Rows[i][j] && !string.IsNullOrEmpty(data.Rows[i][j].ToString()))
                                {
                                    // The raw DataTable value is converted here, independently of
                                    // how it was written. A typed double column holding "3.5"
                                    // throws on this conversion once its dictionary is not empty.
                                    int id = Convert.ToInt32(data.Rows[i][j]);
                                    if (dicSplitCode.ContainsKey(id))
                                    {
                                        cell.CellStyle = lstColor_Cell[(Convert.ToInt32(dicSplitCode[id]) - 1) % 20];

                                        if (i == 0)
                                        {
                                            continue;
                                        }
                                        ICell cell1 = sheet.GetRow(allRowCount - 1).GetCell(j);
                                        ICell cell2 = sheet.GetRow(allRowCount - 2).GetCell(j);

                                        cell1.CellStyle = cell.CellStyle;
                                        cell2.CellStyle = cell.CellStyle;
                                    }


                                }
                            }
                        }
                        ++allRowCount;
                    }

                }
                workbook.Write(fs); //写入到excel
                fs.Close();
                // Returns the last sheet's row count, or -1 from the catch below.
                return allRowCount;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                return -1;
            }
        }
        #endregion


        /// <summary>
        /// Reports whether a cell's text reads as a date. The readers use it only for numeric
        /// cells, together with IsNumeric. A null value throws inside the try and yields false.
        /// </summary>
        public bool IsDateValue(string value)
        {
            try
            {
                // Text containing any of the year, month or day characters counts as a date
                // without parsing, so "3月" returns true.
                if (value.Contains("年") || value.Contains("月") || value.Contains("日"))
                {
                    return true;
                }
                // DateTime.Parse uses the current culture, so the same text can be a date on one
                // machine and not on another. Only success or failure matters here, and the parsed
                // value is discarded.
                DateTime.Parse(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True only for unsigned decimal digits with an optional fraction that has digits on both
        /// sides: "12" and "3.50" match, while "-3", ".5", "1e5" and "1,000" do not. \d also
        /// matches non-ASCII Unicode digits. A null value throws.
        /// </summary>
        public bool IsNumeric(string value)
        {
            return Regex.IsMatch(value, @"^\d+(\.\d+)?$");

        }

        public bool IsDic(string str)
        {
            // Requires a point with at least one digit on each side: "1.0" and "10.250" match,
            // while "10", "1." and "-1.5" do not. The typed exports use it to choose double over
            // Int32.
            Regex r = new Regex(@"^\d+\.\d+$");
            if (r.IsMatch(str))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
