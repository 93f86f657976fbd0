/*
 * Checks StringUtil's helpers: log files, CSV round trips, file checks, HTTP download, host
 * reachability and small string and byte conversions. Files go to GUID-named temp folders, and
 * network tests use loopback ports that FreePort found unused.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SpeciesTesting.Utils;
using Xunit;

namespace SpeciesTesting.Tests
{
    public class StringUtilTests
    {
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "string-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused port. The listener is stopped so that the port
            // can be bound again by the HTTP listener, or left empty to make a request fail.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Theory]
        [InlineData("Info")]
        [InlineData("Error")]
        public void Info_and_error_logs_each_get_the_record(string kind)
        {
            // The GUID makes the message unique, so the check below can only match this run's
            // record even though the day's log file is shared.
            string message = kind + " message " + Guid.NewGuid();
            if (kind == "Info")
            {
                StringUtil.WriteInfoLog(message);
            }
            else
            {
                StringUtil.WriteLog(message);
            }

            string day = DateTime.Now.ToString("yyyyMMdd");
            // WriteInfoLog writes under the Info folder and WriteLog under the Error folder. Each
            // has one folder and one file per day, named kind_yyyyMMdd.log.
            string log = string.Format("C:\\SpeciesTestingData(DoNotDelete)\\Log\\{0}\\{1}\\{0}_{1}.log", kind, day);
            // The record is expected inside the log's own bracketed prefix and closing bracket.
            Assert.Contains("【日志内容:" + message + "】", File.ReadAllText(log));
        }

        [Fact]
        public void DataTableToCSV_then_CSVToDataTable_gives_the_table_back()
        {
            string file = Path.Combine(TempDir(), "table.csv");
            DataTable table = new DataTable();
            table.Columns.Add("NO", typeof(int));
            table.Columns.Add("NAME");
            table.Rows.Add(1, "first");
            table.Rows.Add(2, "second");
            // Embedded quotes and a comma test the CSV quoting; they must survive the round trip
            // unchanged.
            table.Rows.Add(3, "say \"hi\", then \"go\"");

            StringUtil.DataTableToCSV(table, file);
            DataTable read = StringUtil.CSVToDataTable(file, true);

            // The int type of NO comes back, so the CSV keeps column types as well as values.
            Assert.Equal(typeof(int), read.Columns["NO"].DataType);
            Assert.Equal("NAME", read.Columns[1].ColumnName);
            Assert.Equal(3, read.Rows.Count);
            Assert.Equal(2, read.Rows[1]["NO"]);
            Assert.Equal("second", read.Rows[1]["NAME"]);
            Assert.Equal("say \"hi\", then \"go\"", read.Rows[2]["NAME"]);
        }

        [Fact]
        public void IsFileExist_and_DeleteFile_handle_existing_missing_and_null()
        {
            string file = Path.Combine(TempDir(), "a.txt");
            File.WriteAllText(file, "x");

            Assert.True(StringUtil.IsFileExist(file));
            StringUtil.DeleteFile(file);
            Assert.False(StringUtil.IsFileExist(file));
            // Deleting a file that is already gone, or a null path, must not throw.
            StringUtil.DeleteFile(file);
            Assert.False(StringUtil.IsFileExist(null));
            StringUtil.DeleteFile(null);
        }

        [Fact]
        public void HttpDownloadFile_saves_the_file_or_says_Fail()
        {
            int port = FreePort();
            string body = "weights " + Guid.NewGuid();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
                listener.Start();
                // The background task answers exactly one request with the body text and then
                // closes the response.
                Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });

                // The target folder does not exist beforehand. The returned path is the file
                // written, named after the last URL segment.
                string saved = StringUtil.HttpDownloadFile(string.Format("http://127.0.0.1:{0}/files/data.txt", port), Path.Combine(TempDir(), "downloads"));

                Assert.EndsWith("data.txt", saved);
                Assert.Equal(body, File.ReadAllText(saved));
            }

            // A second free port has nothing listening, so the download fails and the method
            // returns the text "Fail" instead of throwing.
            Assert.Equal("Fail", StringUtil.HttpDownloadFile(string.Format("http://127.0.0.1:{0}/data.txt", FreePort()), TempDir()));
        }

        [Fact]
        public void IsOnWeb_answers_for_loopback_and_not_for_an_unknown_name()
        {
            Assert.True(StringUtil.IsOnWeb("127.0.0.1"));
            // Names under .invalid never resolve, so this check cannot succeed on any network.
            Assert.False(StringUtil.IsOnWeb("no-such-host.invalid"));
        }

        [Fact]
        public void String_helpers_cut_reverse_and_convert()
        {
            // Left and Right return the whole string when the count exceeds its length, and Right
            // returns empty text for null.
            Assert.Equal("ab", StringUtil.Left("abc", 2));
            Assert.Equal("abc", StringUtil.Left("abc", 5));
            Assert.Equal("4", StringUtil.Right("34", 1));
            Assert.Equal("34", StringUtil.Right("34", 2));
            Assert.Equal("abc", StringUtil.Right("abc", 5));
            Assert.Equal(string.Empty, StringUtil.Right(null, 1));
            // Mid's start is zero-based: from index 1, two characters of "abcd" give "bc". Without
            // a length it returns the rest, so index 2 gives "cd".
            Assert.Equal("bc", StringUtil.Mid("abcd", 1, 2));
            Assert.Equal("cd", StringUtil.Mid("abcd", 2));
            Assert.Equal("cba", StringUtil.Reverse("abc"));
            Assert.True(StringUtil.IsNumValue("12.5"));
            Assert.False(StringUtil.IsNumValue("12a"));
            // Each byte becomes one two-digit uppercase hex string: 10 gives "0A" and 255 gives
            // "FF".
            Assert.Equal(new[] { "0A", "FF" }, StringUtil.byteToHexStr(new byte[] { 10, 255 }));
        }
    }
}
