/*
 * Drives P7E setting commands without WPF. Each test points Buses.SerialBus._comPort at a
 * pseudo-terminal's slave side, makes a command with GetUninitializedObject, calls its private
 * OnSettingHandlerInternal by reflection and reads the frame it wrote from the master side. Both
 * tests hold the lock on typeof(P7EFrameHelper) while they change its static broadcastnum array;
 * the frame tests lock the same object. LoadTemplate turns a shipped P7E template into the
 * ProtocolMeta that each command's GetOptions reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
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
            // grantpt and unlockpt must both run before the slave device can be opened by its
            // name.
            grantpt(_master);
            unlockpt(_master);
            var name = new byte[128];
            // ptsname_r writes the slave's path NUL-terminated into the buffer, so the trailing
            // NULs are trimmed off.
            ptsname_r(_master, name, (IntPtr)name.Length);
            SlaveName = System.Text.Encoding.ASCII.GetString(name).TrimEnd('\0');
            fcntl(_master, 4, 0x800); // F_SETFL O_NONBLOCK
        }

        /// <summary>
        /// Polls the non-blocking master up to 100 times and sleeps 20 ms whenever nothing is
        /// there, so it gives up after about two seconds. It returns whatever arrived, which may be
        /// shorter than expected.
        /// </summary>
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
                // broadcastnum is given known contents, 0, 1, 2 and so on, before the command
                // runs.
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

                    // The frame is 62 bytes: bytes 0 to 58 hold the header and data, the XOR sits
                    // at 59 and the CRC at 60 and 61.
                    byte[] sent = pty.ReadAll(62);
                    Assert.Equal(62, sent.Length);
                    // By the layout FrameTests.P7EFrame documents, fc and fcEx are FF 00, the
                    // count at 5 is 54 and the command byte at 8 is 0x83. The count 54 spans bytes
                    // 6 to 59, just as 10 spans bytes 6 to 15 in that 16-byte frame.
                    Assert.Equal(new byte[] { 0xFF, 0x00 }, sent[2..4]);
                    Assert.Equal(54, sent[5]);
                    Assert.Equal(0x83, sent[8]);
                    // Option 1 for index 0x2013 lands in bit 3 (0x13 & 0xF) of byte 0x20 + 9 = 41,
                    // as the second test checks for every command.
                    Assert.Equal(0x08, sent[41] & 0x08);
                    Assert.Equal(37, sent[34]);
                    Assert.Equal(ProtUtil.CalXORChecksumMatch(sent, 2, 58), sent[59]);
                    // Both checksums cover bytes 2 to 58, and the CRC is stored high byte first.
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

        /// <summary>P7EProtHelper.Load goes through AppConfig (WPF Colors), so a shipped template's bits and
        /// uint8Combine entries are read here as it reads them: hexadecimal offsets, names through the strings.</summary>
        static ProtocolMeta LoadTemplate(string path, Dictionary<string, string> strings)
        {
            // Only DataType, Index, RawDataType and the Values that a bits or uint8Combine entry
            // needs are read. Every NameParam gets a BitParam, and an entry of any other type has
            // neither table.
            var meta = new ProtocolMeta();
            foreach (var p in XElement.Load(path).Elements("NameParam"))
            {
                string raw = (string)p.Element("RawDataType");
                var item = new ParamItemMeta
                {
                    DTNO = (byte)(int)p.Element("DataType"),
                    Index = (byte)(int)p.Element("Index"),
                    BoolDispContents = raw == "bits" ? new Dictionary<int, string[]>() : null,
                    CompDispContents = raw == "uint8Combine" ? new Dictionary<int, Tuple<int, Dictionary<int, string>>>() : null,
                };
                foreach (var v in p.Element("Values")?.Elements("Value") ?? Enumerable.Empty<XElement>())
                {
                    int offset = Convert.ToInt32((string)v.Element("Offset"), 16);
                    // A bit gets its False and True texts, in that order, only when the template
                    // gives both; a text missing from the strings becomes null.
                    if (item.BoolDispContents != null && v.Element("True") != null && v.Element("False") != null)
                        item.BoolDispContents.Add(offset, new[] { strings.GetValueOrDefault((string)v.Element("False")), strings.GetValueOrDefault((string)v.Element("True")) });
                    // A uint8Combine value keeps its End. When it has IsEnum, it also gets a map
                    // from its nested Values' hexadecimal offsets to their names; otherwise the
                    // map is empty.
                    if (item.CompDispContents != null)
                        item.CompDispContents.Add(offset, Tuple.Create((int)v.Element("End"), v.Element("IsEnum") == null ? new Dictionary<int, string>()
                            : v.Elements("Value").ToDictionary(e => Convert.ToInt32((string)e.Element("Offset"), 16), e => strings.GetValueOrDefault((string)e.Element("Name")))));
                }
                // Shifting Index into the high nibble leaves the low nibble free. Command indices
                // such as 0x1812 carry the bit number in that nibble, which is the one the
                // assertion below reads.
                meta.SetIRawDataCodec(item.DTNO, (byte)(item.Index << 4), new BitParam(item));
            }
            return meta;
        }

        /// <summary>The "Parameter settings" commands that read the template: each offers the options of the shipped
        /// P7E01..03 and sends the chosen one in the bit its index names, in frame byte DataType + 9.</summary>
        [Fact]
        public void SettingsCommandsOfferTheTemplatesOptionsAndSendEachInItsBit()
        {
            // In each command's _dataIndex, the high byte is the data type and the low nibble is
            // the bit that the option goes in.
            var commands = new Dictionary<Type, int>
            {
                { typeof(SetIDemandCmd), 0x1812 }, { typeof(SetColdEsavingCmd), 0x1E10 }, { typeof(SetMemoryOnoffCmd), 0x1E13 },
                { typeof(SetAddressCmd), 0x2013 }, { typeof(SetShieldLackFluorideCmd), 0x2015 }, { typeof(SetAccessControlCmd), 0x2016 },
                { typeof(SetEnvironmentalTempSelCmd), 0x2211 }, { typeof(SetIDUFanWasteheatCmd), 0x2215 },
                { typeof(SetLowPowerConsumptionCmd), 0x2217 }, { typeof(SetForcedDefrostingCmd), 0x2310 }, { typeof(SetCoolHeatModeCmd), 0x2C12 },
            };
            var strings = XElement.Load(Path.Combine(AppContext.BaseDirectory, "culture", "engstrings.xml")).Elements("string")
                .ToDictionary(s => (string)s.Attribute("Key"), s => s.Value);
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            lock (typeof(P7EFrameHelper))
            {
                // The broadcast bytes are zeroed, whatever the other test put there.
                Array.Clear(P7EFrameHelper.broadcastnum);
                using var pty = new PtyPort();
                var port = new SerialPort(pty.SlaveName, 9600);
                port.Open();
                Buses.SerialBus._comPort = port;
                try
                {
                    foreach (string series in new[] { "P7E01", "P7E02", "P7E03" })
                    {
                        var meta = LoadTemplate(Path.Combine(AppContext.BaseDirectory, "plugin", "protocol", "P7E", series + ".xml"), strings);
                        foreach (var (type, index) in commands)
                        {
                            // Uninitialized, so its index is set as its field initializer sets it.
                            object cmd = RuntimeHelpers.GetUninitializedObject(type);
                            // Without this the field would hold 0, because GetUninitializedObject
                            // runs no field initializer.
                            type.GetField("_dataIndex", flags).SetValue(cmd, (ushort)index);
                            var options = (Dictionary<int, string>)type.GetMethod("GetOptions", flags).Invoke(cmd, new object[] { meta });
                            Assert.True(options.Count >= 2, type.Name);
                            foreach (var option in options)
                            {
                                Assert.NotNull(option.Value);
                                type.GetMethod("OnSettingHandlerInternal", flags).Invoke(cmd, new object[] { option.Key });
                                // Each frame is read off the pty before the next option is sent.
                                byte[] sent = pty.ReadAll(62);
                                Assert.Equal(62, sent.Length);
                                // Only the option key's lowest bit is compared; for SetIDemandCmd,
                                // 0x1812, that is bit 2 of byte 0x18 + 9 = 33.
                                Assert.Equal(option.Key & 1, (sent[(index >> 8) + 9] >> (index & 0xF)) & 1);
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block closes the port before the using declaration closes the
                    // master at the end of the lock block.
                    port.Close();
                }
            }
        }
    }
}
