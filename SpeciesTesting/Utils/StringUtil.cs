/*
 * Static helpers that the scale reader and the rest of the program share: daily log files, number
 * checks, serial port listing, byte-to-hex conversion, substring cutting, CSV import and export of
 * DataTables, file checks, HTTP download and ping. PortUtil2 opens its port with the serial fields
 * at the end of this class and parses scale frames with byteToHexStr, Left and Right. Those fields
 * and the logging flag are static, so every caller sees the same values, and a change to them
 * affects the next port opened. DataTableToCSV writes files that CSVToDataTable reads back when
 * hasformat is true.
 */
using System;
using System.Configuration;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.NetworkInformation;


namespace SpeciesTesting.Utils
{
    public static class StringUtil
    {
        /// <summary>
        /// Read once, the first time the class is used. Only the exact text "0" turns off Info
        /// logs; a missing key gives null, so logging stays on. WriteLog ignores this flag.
        /// </summary>
        private static string writeLogFlag = ConfigurationManager.AppSettings["IsWriteLog"];

        /// <summary>
        /// 功能描述    ：    写日志
        /// 参数        ：    string  msg日志内容
        /// </summary>
        public static void WriteInfoLog(string msg)
        {
            if (writeLogFlag == "0") { return; }
            WriteLogFile("Info", msg);
        }
        /// <summary>
        /// Writes one record to the day's log of the given kind, Info or Error; a failure to write
        /// is swallowed.
        /// </summary>
        private static void WriteLogFile(string kind, string msg)
        {
            try
            {
                // Logs go in a fixed folder on drive C, with one subfolder per kind and, under it,
                // one folder per day named by the eight-digit date. Each day's file therefore sits
                // alone in its own folder.
                string logDir = string.Format("C:\\SpeciesTestingData(DoNotDelete)\\Log\\{1}\\{0}", DateTime.Now.ToString("yyyyMMdd"), kind);
                //处理日志存放路径
                if (!Directory.Exists(logDir))
                {
                    // CreateDirectory also makes any missing parent folders, such as the Log and
                    // kind levels on first use.
                    Directory.CreateDirectory(logDir);
                }
                //处理日志文件名称
                string logFileName = logDir + "\\" + kind + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                //如果文件不存在则新增，存在则直接使用
                if (!File.Exists(logFileName))
                {
                    // File.Create returns an open stream, and closing it at once releases the file
                    // before AppendText opens it again.
                    File.Create(logFileName).Close();
                }

                // Each call appends a five-line record: a start marker, the Windows user name, the
                // local time, the message and an end marker.
                StreamWriter sw = File.AppendText(logFileName);
                sw.WriteLine("--------单行日志开始--------");
                sw.WriteLine(string.Format("【当前用户:{0}】", Environment.UserName));
                sw.WriteLine(string.Format("【当前时间:{0}】", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                sw.WriteLine(string.Format("【日志内容:{0}】", msg));
                sw.WriteLine("--------单行日志结束--------");
                sw.Flush();
                sw.Close();
            }
            catch (Exception) { }
        }
        public static void WriteLog(string msg)
        {
            // Error records are written whatever IsWriteLog holds, so exceptions logged from
            // PortUtil2 are always kept.
            WriteLogFile("Error", msg);
        }
        /// <summary>
        /// 功能描述    ：    判断是否为数值
        /// </summary>
        public static bool IsNumValue(object str)
        {
            try
            {
                // Convert.ToDecimal turns a null object into 0 without throwing, so
                // IsNumValue(null) is true. Strings are parsed with the current culture, and text
                // such as "abc" throws and gives false.
                Convert.ToDecimal(str);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 功能描述    ：    返回所有串口号
        /// </summary>
        public static ObservableCollection<string> GetPorts()
        {
            ObservableCollection<string> listPorts = new ObservableCollection<string>();
            string[] portNames = SerialPort.GetPortNames();
            foreach (string port in portNames)
            {
                // Ports found on this machine are kept as they are, and when four or more exist
                // they are the whole result.
                listPorts.Add(port);
            }
            // When fewer than four ports are found, COM1 to COM50 are listed, followed by any
            // detected name not among them, such as COM51.
            if (listPorts.Count < 4)
            {
                listPorts = new ObservableCollection<string>();
                int i;
                for (i = 1; i <= 50; i++)
                {
                    listPorts.Add(string.Format("COM{0}", i));
                }
                foreach (string port in portNames)
                {
                    if (!listPorts.Contains(port))
                    {
                        listPorts.Add(port);
                    }
                }
            }
            return listPorts;

        }
        /// <summary>
        /// 功能描述    ：    字节数组转十六进制字符串数组
        /// </summary>
        public static string[] byteToHexStr(byte[] bytes)
        {
            string[] returnStr = new string[bytes.Length];
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // The format X2 gives two upper-case hex digits, so 255 becomes "FF" and 5
                    // becomes "05". PortUtil2 relies on this when it compares a frame's first byte
                    // with "FF".
                    returnStr[i] = bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }
        /// <summary>
        /// 功能描述    ：    从字符串的左边开始截取指定的长度的字符串
        /// </summary>
        public static string Left(string param, int length)
        {
            if (string.IsNullOrEmpty(param))
            {
                return string.Empty;
            }
            if (length >= param.Length)
            {
                // The length is clamped to the string, so Left("3", 1) and Left("3", 5) both give
                // "3".
                length = param.Length;
            }
            return param.Substring(0, length);
        }
        /// <summary>
        /// 功能描述    ：    从字符串的右边开始截取指定长度的字符串
        /// </summary>
        public static string Right(string param, int length)
        {
            if (string.IsNullOrEmpty(param))
            {
                return string.Empty;
            }
            // A length equal to or above the string length returns the whole string, as Left does;
            // Right("34", 1) is "4" and Right("3", 1) is "3".
            if (length >= param.Length)
            {
                return param;
            }
            return param.Substring(param.Length - length, length);
        }
        /// <summary>
        /// 功能描述    ：    返回指定字符串中的指定长度的字符串
        /// 参数        ：    param：母字符串；startIndex：字符串中的某一位置开始；length 返回字符串位置
        /// </summary>
        public static string Mid(string param, int startIndex, int length)
        {
            if (string.IsNullOrEmpty(param))
            {
                return string.Empty;
            }
            //获取所有数据
            return param.Substring(startIndex, length);
        }
        /// <summary>
        /// 功能描述    ：    返回指定字符串中的指定长度的字符串
        /// 参数        ：    param：母字符串；startIndex：字符串中的某一位置开始；
        /// </summary>
        public static string Mid(string param, int startIndex)
        {
            //获取所有数据
            return param.Substring(startIndex);
        }


        #region 文件操作
        /// <summary>
        /// 功能描述    ：    把DataTable中的数据写入CSV文件中 
        /// </summary>
        public static void DataTableToCSV(DataTable dt, string fileName, bool writecol = true)
        {
            // FileMode.Create overwrites any existing file. The platform default encoding is used,
            // which is the same one CSVToDataTable reads with.
            FileStream fs = new FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
            string data = "";

            //写出列名
            if (writecol)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // Header names are quoted and escaped like the data fields, so a name with a
                    // comma survives a read with hasformat.
                    data += "\"" + dt.Columns[i].ColumnName.ToString().Replace("\"", "\"\"") + "\"";
                    if (i < dt.Columns.Count - 1)
                    {
                        data += ",";
                    }
                }
                // With writecol false no header line is written, and CSVToDataTable would then
                // take the first data row as its column names.
                sw.WriteLine(data);
            }

            //写出各行数据
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                data = "";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Every field is wrapped in quotes; DBNull is written as "".
                    // A quote inside a field is doubled.
                    data += "\"" + dt.Rows[i][j].ToString().Replace("\"", "\"\"") + "\"";
                    if (j < dt.Columns.Count - 1)
                    {
                        data += ",";
                    }
                }
                sw.WriteLine(data);
            }
            // Closing the writer flushes its buffer to the stream before the stream itself is
            // closed.
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// 功能描述    ：    将CSV文件的数据读取到DataTable中 
        /// </summary>
        public static DataTable CSVToDataTable(string fileName, bool hasformat = false)
        {
            // An empty file gives a table with no columns and no rows.
            DataTable dt = new DataTable();
            using FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            using StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
            //记录每次读取的一行记录
            string strLine = "";
            string[] aryLine;
            int columnCount = 0;
            bool IsFirst = true;
            while ((strLine = sr.ReadLine()) != null)
            {
                // With hasformat, fields are split on the commas outside quotes, so a quoted
                // value keeps its commas; otherwise on every comma.
                aryLine = hasformat ? Regex.Split(strLine, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)") : strLine.Split(',');
                if (IsFirst == true)
                {
                    IsFirst = false;
                    // The first line fixes the column count for the whole file.
                    columnCount = aryLine.Length;
                    //创建列
                    for (int i = 0; i < columnCount; i++)
                    {
                        string tmpAryLine = string.Empty;
                        if (hasformat)
                        {
                            // Files written by DataTableToCSV quote every field, so hasformat must
                            // be true for "NO" to be matched.
                            // One enclosing quote is taken off each end and doubled quotes become one.
                            tmpAryLine = Regex.Replace(aryLine[i], "^\"|\"$", "").Replace("\"\"", "\"");
                        }
                        else
                        {
                            tmpAryLine = aryLine[i];
                        }
                        // A column named NO, in any case, is typed int, so a data value in it that
                        // is not an integer throws when assigned. The other columns hold strings.
                        // Two header fields with the same name make Columns.Add throw
                        // DuplicateNameException.
                        if (tmpAryLine.ToUpper() != "NO")
                        {
                            DataColumn dc = new DataColumn(tmpAryLine);
                            dt.Columns.Add(dc);
                        }
                        else
                        {
                            DataColumn dc = new DataColumn(tmpAryLine, typeof(int));
                            dt.Columns.Add(dc);
                        }

                    }
                }
                else
                {
                    DataRow dr = dt.NewRow();
                    int colmax = columnCount;
                    if (aryLine.Length >= columnCount)
                    {
                        colmax = columnCount;
                    } else
                    {
                        // A line with fewer fields leaves its remaining columns DBNull, and extra
                        // fields are dropped. With three columns, "a,b" leaves the third column
                        // empty and "a,b,c,d" loses "d". A blank line still adds a row whose first
                        // column is "".
                        colmax = aryLine.Length;
                    }
                    for (int j = 0; j < colmax; j++)
                    {
                        if (hasformat)
                        {
                            dr[j] = Regex.Replace(aryLine[j], "^\"|\"$", "").Replace("\"\"", "\"");
                        }
                        else
                        {
                            dr[j] = aryLine[j];
                        }
                    }
                    dt.Rows.Add(dr);
                }
            }
            sr.Close();
            fs.Close();
            return dt;
        }

        public static bool IsFileExist(string path)
        {
            if (path == null)
            {
                return false;
            }
            // GetFullPath resolves a relative path against the current directory. Its exceptions
            // reach the caller, and DeleteFile catches them.
            return File.Exists(Path.GetFullPath(path));
        }
        public static void DeleteFile(string path)
        {
            try
            {
                if (IsFileExist(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        /// <summary>
        /// 功能描述    ：    反转字符串
        /// </summary> 
        public static string Reverse(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            char[] arr = str.ToArray();
            // Characters are reversed one UTF-16 unit at a time, so "abc" becomes "cba".
            Array.Reverse(arr, 0, str.Length);
            return new StringBuilder().Append(arr).ToString();
        }

        /// <summary>
        /// 功能描述    ：    下载指定URL并存储到指定路径下
        /// 参数        ：    url url地址；  path路径
        /// </summary>
        public static string HttpDownloadFile(string url, string path)
        {
            try
            {
                // A timestamp accurate to the millisecond is added as a query string, so each
                // request URL is different. The saved file name still comes from the URL without
                // it.
                HttpWebRequest httpWebRequest = WebRequest.Create(url + "?" + DateTime.Now.ToString("yyyyMMddHHmmssfff")) as HttpWebRequest;
                // An empty WebProxy has no address, so the request goes directly to the server
                // instead of through the system's default proxy.
                httpWebRequest.Proxy = new WebProxy();
                using HttpWebResponse fileResponse = httpWebRequest.GetResponse() as HttpWebResponse;
                using Stream fileStream = fileResponse.GetResponseStream();
                // A missing target folder is created. In an existing folder, any file with the
                // same name is deleted first.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    if (File.Exists(path + "\\" + Path.GetFileName(url)))
                    {
                        File.Delete(path + "\\" + Path.GetFileName(url));
                    }
                }
                using Stream fsLocal = new FileStream(path + "\\" + Path.GetFileName(url), FileMode.Create);
                //定义缓冲区byte数组，存储读取到的文件文件片段
                byte[] buffer = new byte[1024];
                // The body is copied in chunks of up to 1024 bytes until Read returns 0 at the end
                // of the stream.
                int n = fileStream.Read(buffer, 0, buffer.Length);
                while (n > 0)
                {
                    fsLocal.Write(buffer, 0, n);
                    n = fileStream.Read(buffer, 0, buffer.Length);
                }
                fsLocal.Close();
                fileStream.Close();
                // On success the full local path is returned. On any failure the result is the
                // literal "Fail", so callers must compare with that text rather than check for
                // null.
                return path + "\\" + Path.GetFileName(url);
            }
            catch (Exception e)
            {
                WriteLog(e.ToString());
                return "Fail";
            }
        }

        /// <summary>
        /// 功能描述    ：    Ping指定IP是否存在
        /// 参数        ：    需要Ping的IP
        /// </summary>
        public static bool IsOnWeb(string ip)
        {
            try
            {
                Ping ping = new Ping();
                // The wait is 100 ms. Any status other than Success, such as TimedOut, gives
                // false. Exceptions, such as an unknown host name, are logged and also give false.
                PingReply pingReply = ping.Send(ip, 100);
                if (pingReply.Status == IPStatus.Success)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                WriteLog(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// These are shared serial settings. PortUtil2.OpenCom copies StopBits, Parity and TimeOut
        /// onto its port, and TimeOut becomes the read timeout in milliseconds (3.6 seconds).
        /// </summary>
        public static StopBits StopBits = StopBits.One;
        public static Parity Parity = Parity.None;
        public static int TimeOut = 3600;
        public static int WaitTime = 1500;
        /// <summary>
        /// PortUtil2.ReceiveDataArray sleeps this many milliseconds before each read, including
        /// each retry, so a call with three retries can wait up to 800 ms.
        /// </summary>
        public static int ShortWaitTime = 200;

    }
}
