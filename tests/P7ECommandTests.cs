using System;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using InterfaceLib;
using P7ELib;
using Xunit;

namespace CentralACDebugger.Tests
{
    /// <summary>A pseudo-terminal pair: the bus opens the slave as its serial port, the test reads the master.</summary>
    internal sealed class PtyPort : IDisposable
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern int ptsname_r(int fd, byte[] buf, IntPtr len);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int fcntl(int fd, int cmd, int arg);

        readonly int _master;
        public string SlaveName { get; }

        public PtyPort()
        {
            _master = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
            grantpt(_master);
            unlockpt(_master);
            var name = new byte[128];
            ptsname_r(_master, name, (IntPtr)name.Length);
            SlaveName = System.Text.Encoding.ASCII.GetString(name).TrimEnd('\0');
            fcntl(_master, 4, 0x800); // F_SETFL O_NONBLOCK
        }

        public byte[] ReadAll(int expected)
        {
            var got = new System.Collections.Generic.List<byte>();
            var buf = new byte[4096];
            for (int i = 0; i < 100 && got.Count < expected; i++)
            {
                long n = (long)read(_master, buf, (IntPtr)buf.Length);
                if (n > 0) got.AddRange(new ArraySegment<byte>(buf, 0, (int)n));
                else Thread.Sleep(20);
            }
            return got.ToArray();
        }

        public void Dispose() => close(_master);
    }

    public class P7ECommandTests
    {
        [Fact]
        public void SetAddressCmdSendsTheBroadcastFrameWithBothChecksums()
        {
            lock (typeof(P7EFrameHelper))
            {
                for (int i = 0; i < P7EFrameHelper.broadcastnum.Length; i++) P7EFrameHelper.broadcastnum[i] = (byte)i;
                using var pty = new PtyPort();
                var port = new SerialPort(pty.SlaveName, 9600);
                port.Open();
                Buses.SerialBus._comPort = port;
                try
                {
                    // The command's frame needs no window: skip the WPF command binding of its constructor.
                    var cmd = (SetAddressCmd)RuntimeHelpers.GetUninitializedObject(typeof(SetAddressCmd));
                    typeof(SetAddressCmd).GetMethod("OnSettingHandlerInternal", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(cmd, new object[] { 1 });

                    byte[] sent = pty.ReadAll(62);
                    Assert.Equal(62, sent.Length);
                    Assert.Equal(new byte[] { 0xFF, 0x00 }, sent[2..4]);
                    Assert.Equal(54, sent[5]);
                    Assert.Equal(0x83, sent[8]);
                    Assert.Equal(0x08, sent[41] & 0x08);
                    Assert.Equal(37, sent[34]);
                    Assert.Equal(ProtUtil.CalXORChecksumMatch(sent, 2, 58), sent[59]);
                    byte[] crc = ProtUtil.CRC16(sent, 2, 58);
                    Assert.Equal(crc[1], sent[60]);
                    Assert.Equal(crc[0], sent[61]);
                }
                finally
                {
                    port.Close();
                }
            }
        }
    }
}
