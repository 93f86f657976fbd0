/*
 * Checks PortUtil2 against a python3 process that creates a pseudo-terminal and links it at a temp
 * path, which the tests then use as the port name. WithScale starts the process, waits for the
 * link, runs the test body and always stops the process. The tests cover a normal read, a read
 * that starts partway through a frame, a stream with no valid frame start and a port that does not
 * exist. A final test checks StringUtil.GetPorts against the system's port list.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SpeciesTesting.Utils;
using Xunit;

namespace SpeciesTesting.Tests
{
    public class PortUtil2Tests
    {
        /// <summary>
        /// A device on a pseudo-terminal linked at its argument that sends six zero bytes every
        /// 100 ms, so no frame ever starts with FF.
        /// </summary>
        private const string NotAScale = "import os, sys, time, tty\nm, s = os.openpty()\ntty.setraw(s)\n" +
            "os.symlink(os.ttyname(s), sys.argv[1])\nwhile True:\n    os.write(m, bytes(6))\n    time.sleep(0.1)\n";

        /// <summary>
        /// Runs use with the link of stubs/scale.py, the stand-in for the scale, sending weight;
        /// the stand-in is stopped afterwards. A null weight runs NotAScale instead.
        /// </summary>
        private static void WithScale(string weight, Action<string> use)
        {
            string dir = AppContext.BaseDirectory;
            // The search walks up one folder at a time from the test output folder until it finds
            // the stubs folder.
            while (!File.Exists(Path.Combine(dir, "stubs", "scale.py")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            // The link name is unique per call, so back-to-back runs never reuse a link.
            string link = Path.Combine(Path.GetTempPath(), "scale-" + Guid.NewGuid().ToString("N"));
            // For the stub script, the link path comes first and the weight to send second.
            string[] args = weight == null ? new[] { "-c", NotAScale, link } : new[] { Path.Combine(dir, "stubs", "scale.py"), link, weight };
            using (Process scale = Process.Start("python3", args))
            {
                try
                {
                    // The body waits up to 100 × 50 ms, or 5 s, for the process to create the
                    // link, then runs whether or not the link appeared.
                    for (int i = 0; i < 100 && !File.Exists(link); i++)
                    {
                        Thread.Sleep(50);
                    }
                    use(link);
                }
                finally
                {
                    // The process is killed even when the body fails, and the link is deleted
                    // after the process exits because killing it does not remove the link.
                    scale.Kill();
                    scale.WaitForExit();
                    File.Delete(link);
                }
            }
        }

        [Fact]
        public void OpenCom_ReceiveDataArray_CloseCom_read_the_scale()
        {
            // Each weight gets its own process and port. Exact string equality shows that every
            // digit sent, including the decimal places, comes back.
            foreach (string weight in new[] { "123.456", "12.345" })
            {
                WithScale(weight, link =>
                {
                    Assert.True(PortUtil2.OpenCom(link));
                    Assert.Equal(weight, PortUtil2.ReceiveDataArray());
                    PortUtil2.CloseCom();
                });
            }
        }

        [Fact]
        public void ReceiveDataArray_reads_again_when_the_stream_starts_mid_frame()
        {
            WithScale("123.456", link =>
            {
                // The pause gives the process time to start writing frames before one byte is
                // taken.
                Thread.Sleep(300);
                // Taking one byte leaves the next reader one byte into a frame.
                using (FileStream port = new FileStream(link, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
                {
                    // A buffer size of 1 keeps the FileStream from reading ahead, so exactly one
                    // byte is consumed.
                    port.ReadByte();
                }
                Assert.True(PortUtil2.OpenCom(link));
                Assert.Equal("123.456", PortUtil2.ReceiveDataArray());
                PortUtil2.CloseCom();
            });
        }

        [Fact]
        public void ReceiveDataArray_gives_up_with_null_when_no_frame_starts_with_FF()
        {
            WithScale(null, link =>
            {
                Assert.True(PortUtil2.OpenCom(link));
                // The read runs on another task so that a read which never returns fails the test
                // after 10 s instead of blocking the run.
                Task<string> read = Task.Run(() => PortUtil2.ReceiveDataArray());
                Assert.True(read.Wait(TimeSpan.FromSeconds(10)));
                Assert.Null(read.Result);
                PortUtil2.CloseCom();
            });
        }

        [Fact]
        public void OpenCom_on_a_missing_port_returns_false()
        {
            // The path names nothing, and OpenCom reports this with false rather than an
            // exception.
            Assert.False(PortUtil2.OpenCom(Path.Combine(Path.GetTempPath(), "no-port-" + Guid.NewGuid().ToString("N"))));
        }

        [Fact]
        public void GetPorts_lists_found_ports_or_COM1_to_COM50_and_those_found()
        {
            string[] found = SerialPort.GetPortNames();
            // Finding fewer than four ports gives COM1 to COM50 followed by any found names not
            // already in that range; Union removes duplicates and keeps order. Finding four or
            // more gives just the found list.
            string[] expected = found.Length < 4 ? Enumerable.Range(1, 50).Select(i => "COM" + i).Union(found).ToArray() : found;

            Assert.Equal(expected, StringUtil.GetPorts().ToArray());
        }
    }
}
