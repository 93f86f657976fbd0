/*
 * Takes one reading from the scale on the port named by the first argument and logs it. It then
 * stores the reading with a local timestamp as a one-row table in CSV and Excel form under the
 * folder named by the second argument. The exit code is 2 when an argument is missing, 1 when the
 * port cannot be opened and 0 once both files are written.
 */
using System;
using System.Data;
using System.IO;
using HelpLib.ExcelHelper;
using SpeciesTesting.Utils;

namespace SpeciesTestingExample
{
    /// <summary>
    /// Reads the scale on the port given, logs the weight, and writes the reading to weights.csv and
    /// weights.xlsx in the output folder given.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: SpeciesTestingExample <port> <output folder>");
                return 2;
            }
            if (!PortUtil2.OpenCom(args[0]))
            {
                Console.WriteLine("Cannot open port " + args[0]);
                return 1;
            }
            string weight = PortUtil2.ReceiveDataArray();
            // The port is closed right after the single read and before any file work, so an
            // exception while writing cannot leave it open.
            PortUtil2.CloseCom();
            // Concatenating a null reading gives just the "Weight: " prefix.
            StringUtil.WriteInfoLog("Weight: " + weight);

            DataTable reading = new DataTable();
            reading.Columns.Add("TIME");
            reading.Columns.Add("WEIGHT");
            // The time uses a 24-hour clock, e.g. 14:05:09 rather than 2:05:09.
            reading.Rows.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), weight);
            // CreateDirectory does nothing when the folder exists and also creates any missing
            // parent folders, so both writes below have a target.
            Directory.CreateDirectory(args[1]);
            string csv = Path.Combine(args[1], "weights.csv");
            string xlsx = Path.Combine(args[1], "weights.xlsx");
            StringUtil.DataTableToCSV(reading, csv);
            // The helper is disposed before the paths are printed, so the workbook is finished by
            // the time the caller sees its path.
            using (NPOIExcelHelper excel = new NPOIExcelHelper(xlsx))
            {
                excel.DataTableToExcel(reading, "Weights", true);
            }

            Console.WriteLine("Weight: " + weight);
            Console.WriteLine(csv);
            Console.WriteLine(xlsx);
            return 0;
        }
    }
}
