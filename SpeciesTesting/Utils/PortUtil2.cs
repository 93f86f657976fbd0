using System;
using System.IO.Ports;
using System.Configuration;

namespace SpeciesTesting.Utils
{
    /// <summary>
    /// 功能描述    ： 读取com口上电子秤的数据
    /// </summary>
    public class PortUtil2
    {
        //全局变量
        public static SerialPort com = new SerialPort();
        private static SerialPort ComDevice = new SerialPort();
        private static string[] hexBytes = null;
        public static string ret = "0.000";
        //函数
        public static bool OpenCom(string portname)
        {
            // A missing key converts to 0, which the port rejects inside the try so OpenCom
            // returns false; a non-numeric value throws here, outside the try, to the caller.
            int tmpbaudrate = Convert.ToInt32(ConfigurationManager.AppSettings["WeightBaudRate"]);
            int tmpdatabits = Convert.ToInt32(ConfigurationManager.AppSettings["WeightDataBits"]);

            try
            {
                com.BaudRate = tmpbaudrate;
                com.DataBits = tmpdatabits;
                com.PortName = portname;
                com.StopBits = StringUtil.StopBits;
                com.Parity = StringUtil.Parity;
                com.ReadTimeout = StringUtil.TimeOut;

                // Clears the previous reading so a newly opened port never shows a weight left
                // over from another port.
                hexBytes = null;
                ret = "0.000";

                com.Open();
                if (!com.IsOpen)
                {
                    return false;
                }
                else { return true; }

            }
            catch (Exception e)
            {
                StringUtil.WriteLog(e.ToString());
                return false;
            }
        }
        public static string ReceiveDataArray(int retries = 3)
        {
            try
            {
                // The pause lets the scale's bytes pile up before BytesToRead is taken; only bytes
                // already received are read.
                System.Threading.Thread.Sleep(StringUtil.ShortWaitTime);

                ret = "0.000";
                if (!com.IsOpen) { return ret; }
                int n = com.BytesToRead;
                byte[] buf = new byte[n];
                com.Read(buf, 0, n);

                int frameCount = 0;
                hexBytes = StringUtil.byteToHexStr(buf);
                // Fewer than six bytes means no whole frame, so the reading stays "0.000".
                if (hexBytes.Length < 6)
                {
                    return ret;
                }
                string tmpWeightData = "0.000";
                // Only the last whole six-byte frame is used; with 14 bytes frameCount is 2, the frame
                // starts at index 6, and bytes 12 and 13 are ignored.
                frameCount = hexBytes.Length / 6;
                // Only a last frame starting with FF is parsed; otherwise another read is made,
                // up to retries times, ret holds its result and this call returns it. When no
                // read gives such a frame, the result is null, as for an error.
                if (hexBytes[6 * (frameCount - 1)] != "FF")
                {
                    ret = retries > 0 ? ReceiveDataArray(retries - 1) : null;
                    return ret;
                }
                string highDigits = hexBytes[6 * (frameCount - 1) + 4];
                string middleDigits = hexBytes[6 * (frameCount - 1) + 3];
                string lowDigits = hexBytes[6 * (frameCount - 1) + 2];
                // Hex pairs are always two digits, so Left and Right split byte 3 into its two
                // digits around a decimal point.
                string middleWithPoint = string.Format("{0}.{1}", StringUtil.Left(middleDigits, 1), StringUtil.Right(middleDigits, 1));
                // The frame FF xx 56 34 12 xx gives "12" + "3.4" + "56" = "123.456".
                tmpWeightData = string.Format("{0}{1}{2}", highDigits, middleWithPoint, lowDigits);

                ret = Convert.ToDecimal(tmpWeightData).ToString();
                return ret;
            }
            catch (Exception e)
            {
                StringUtil.WriteLog(e.ToString());
                // Errors give null, which is distinct from the "0.000" of no data.
                ret = null;
                return ret;
            }
        }
        //关闭串口
        public static void CloseCom()
        {
            if (com.IsOpen)
            {
                // Dispose also closes the port.
                com.Dispose();
            }
        }
    }
}
