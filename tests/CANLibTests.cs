using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CANLib;
using InterfaceLib;
using ProtPluginMgr;
using Xunit;

namespace CentralACDebugger.Tests
{
    /// <summary>The program's side of the CAN plugin: MWindow's callback and Devices' store, without the UI.</summary>
    internal sealed class CanHost : IDeCommandCallback, IDevices, IDevDataUpdated, IBinaryDataRecord
    {
        /// <summary>
        /// SendCmd appends under a lock on this list, and the selection test clears it under the
        /// same lock, so Single there sees only its own frame.
        /// </summary>
        public readonly List<byte[]> Sent = new List<byte[]>();
        public readonly Dictionary<ushort, RawDeviceGroup> Groups = new Dictionary<ushort, RawDeviceGroup>();
        /// <summary>
        /// Counts RecordFramedData calls; the checksum test compares it before and after a pass to
        /// tell whether any frame was accepted.
        /// </summary>
        public int FramedCount;

        // IDevices, as Devices.cs keeps its raw groups (a group is made for the first device of a node).
        public Device GetDeviceByIp(ushort node, ushort idx) => Groups.TryGetValue(node, out var g) ? g.GetDevice(idx) : null;
        /// <summary>
        /// A group is created only for a node's first device; TryAdd leaves an existing device at
        /// the same index in place.
        /// </summary>
        public void AddDeviceBytIp(ushort node, ushort idx, Device dev)
        {
            if (!Groups.ContainsKey(node)) Groups[node] = new RawDeviceGroup { Addr = node };
            Groups[node].DeviceSet.TryAdd(idx, dev);
        }
        /// <summary>
        /// A clock for a node with no group is dropped, which is why the clock tests put a group
        /// for node 127 in Groups before receiving.
        /// </summary>
        public void UpdateCurrentClock(ushort node, string clock) { if (Groups.ContainsKey(node)) Groups[node].UpdateClock(clock); }
        public UIDeviceGroup GetCurrentDeviceGroup() => null;

        public void SendCmd(int groupAddr, int devAddr, byte[] data) { lock (Sent) Sent.Add(data); }
        public bool IsMaskTopSecretPart() => false;
        public void UpdateCurrentSampleTime(DateTime t) { }
        public SortedNotifyDictionary<int, UIDeviceGroup> GetDevicesTreeData() => null;
        public string FindResource(string key) => key;
        public void RecordFramedData(byte[] data) => FramedCount++;
        public void RecordUnFramedData(byte[] data) { }
        public void UpdateUIDevData<T>(int devAddr, int beginPos, T val, DateTime t) where T : IConvertible { }
        public void UpdateUIDevDataWithDevName<T>(string n, int devAddr, int beginPos, T val, DateTime t) where T : IConvertible { }
        public void OnLostFocus() { }

        /// <summary>
        /// The tests do not expect calls to these members; if one is made, the
        /// NotSupportedException fails the test that made it.
        /// </summary>
        public void RegisterCmd(DeCommands commands) => throw new NotSupportedException();
        public void RegisterDebugPageContentEx<T>(string key, UIPartCreator<T> content) where T : new() => throw new NotSupportedException();
        public void SetActiveCmd(DeCommandBase cmd) => throw new NotSupportedException();
        public void SetActiveWTCmd(DeCommandBase cmd) => throw new NotSupportedException();
        public void SetActiveHWPCmd(DeCommandBase cmd) => throw new NotSupportedException();
        public void SetActiveNewFANCmd(DeCommandBase cmd) => throw new NotSupportedException();
        public IDeviceGroupCallback GetDeviceGroupCallback() => throw new NotSupportedException();
        public ProtocolMeta GetNewestProtocolMeta(string protType) => throw new NotSupportedException();
        public bool HasUIConverted() => false;
        public int LanguageIDNum() => 0;
        public int StyleIDNum() => 0;
        public void DispInfoDlg(string caption, string info) { }
        public bool IsGMV6() => false;
        public void Lock(string excludingMenuGroupName, List<string> listCount, int num) { }
        public void UnLock() { }
    }

    /// <summary>A device group as the commands see it; OutputCmd is where a command's bytes go.</summary>
    internal sealed class CanGroup : IDeviceGroupCallback
    {
        /// <summary>
        /// Holds frames in output order; the processor test compares them in that order, and
        /// ClockFrame requires exactly one.
        /// </summary>
        public readonly List<byte[]> Out = new List<byte[]>();
        public SortedNotifyDictionary<int, Device> Devices { get; set; }
        public string Name { get; set; }
        public int Addr { get; set; }
        public string DevType { get; set; }
        public DevGroupCat DeviceGroupCat { get; set; }
        public ProtocolMeta ProtMeta { get; set; }
        public double GetParamDValue(int index) => 0;
        public string GetDispValue(int devAddr, int paramIndex) => null;
        public Device GetDevice(int addr) => null;
        public ProtocolMeta GetProtocolMeta(string id) => null;
        /// <summary>
        /// OutputCmdEx drops its device address, so both output paths land in the same list.
        /// </summary>
        public void OutputCmd(byte[] cmdData) => Out.Add(cmdData);
        public void OutputCmdEx(int devAddr, byte[] cmdData) => Out.Add(cmdData);
    }

    public class CANLibTests
    {
        /// <summary>
        /// One static host for the class, so each clock test replaces Groups[127] with a new group,
        /// dropping handlers added by earlier tests.
        /// </summary>
        static readonly CanHost Host = new CanHost();

        /// <summary>CAN with its receive pass run in the calling thread instead of a thread-pool item;
        /// chunks queued together are taken in one pass.</summary>
        sealed class SyncCan : CAN
        {
            public SyncCan()
            {
                SetIDevices(Host);
                SetIDevDataUpdated(Host);
                SetIBinaryDataRecord(Host);
            }

            /// <summary>
            /// All chunks are queued before the single TryReadFrame pass, so a frame split across
            /// chunks is already whole in the queue. An empty chunk just runs another pass.
            /// </summary>
            public void Receive(params byte[][] chunks)
            {
                foreach (byte[] chunk in chunks)
                    _dispInfo.RecvQueue.Enqueue(chunk);
                TryReadFrame(_dispInfo);
            }
        }

        [Fact]
        public void PluginLoaderCreatesCanByItsClassName()
        {
            var mgr = new ProtMgr(null);
            mgr.RegisterType("InterfaceLib.IProtocol", "CAN", "CANLib", typeof(CAN).Assembly);
            object can = mgr.GetInstance("InterfaceLib.IProtocol", "CAN");
            Assert.Equal("CANLib.CAN", can.GetType().FullName);
            Assert.IsAssignableFrom<IProtocol>(can);
        }

        /// <summary>
        /// Writes the frame into a new 64-byte buffer and requires ReadCANFrame to return 0 and
        /// hand back exactly the same bytes, with nothing added or lost.
        /// </summary>
        static bool IsWholeCanFrame(byte[] frame)
        {
            var buf = new ByteBuffer(64);
            buf.Write(frame);
            return CANFrameHelper.ReadCANFrame(buf, CANFrameHelper.CanFrameMinLength, out byte[] framed) == 0 && framed.SequenceEqual(frame);
        }

        /// <summary>
        /// A group at address 3 collects what CreateFrame outputs. Single fails unless exactly one
        /// frame was made.
        /// </summary>
        static byte[] ClockFrame(DateTime date, byte hour, byte minute, byte second)
        {
            var grp = new CanGroup { Addr = 3 };
            CANDe24CmdProcessor.CreateFrame(grp, date, hour, minute, second);
            return grp.Out.Single();
        }

        [Fact]
        public void ClockFrameOfTheClockDialogIsReadBackAsTheClockOfNode127()
        {
            var can = new SyncCan();
            string clock = null;
            Host.Groups[127] = new RawDeviceGroup { Addr = 127 };
            Host.Groups[127].ClockUpdated += (s, e) => clock = e.TimeString;

            byte[] frame = ClockFrame(new DateTime(2024, 5, 6), 7, 8, 9);
            Assert.True(IsWholeCanFrame(frame));
            can.Receive(frame);

            // The date, hour, minute and second given to ClockFrame come back as one string, with
            // the weekday added (2024-05-06 is a Monday).
            Assert.Equal("2024-05-06 07:08:09 Mon.", clock);

            // A frame that arrived in four chunks before the pass ran is read whole in that pass.
            clock = null;
            // The ranges split the frame into bytes 0–2, 3–5, 6–8 and the rest.
            can.Receive(frame[..3], frame[3..6], frame[6..9], frame[9..]);
            Assert.Equal("2024-05-06 07:08:09 Mon.", clock);
        }

        [Fact]
        public void FrameWithWrongChecksumIsDropped()
        {
            var can = new SyncCan();
            string clock = null;
            Host.Groups[127] = new RawDeviceGroup { Addr = 127 };
            Host.Groups[127].ClockUpdated += (s, e) => clock = e.TimeString;
            byte[] bad = ClockFrame(new DateTime(2023, 1, 2), 3, 4, 5);
            // Flips one bit of the next-to-last byte of the first frame only. The good frame stays
            // intact.
            bad[^2] ^= 0x01;
            byte[] good = ClockFrame(new DateTime(1999, 12, 31), 23, 59, 58);

            int framed = Host.FramedCount;
            // Both frames arrive in one chunk. This pass drops the bad one without counting it and
            // does not reach the good one, so no clock is set.
            can.Receive(bad.Concat(good).ToArray());
            Assert.Null(clock);
            Assert.Equal(framed, Host.FramedCount);

            // The frame after it is read on the next pass.
            can.Receive(new byte[0]);
            Assert.Equal("1999-12-31 23:59:58 Fri.", clock);
            Assert.Equal(framed + 1, Host.FramedCount);
        }

        /// <summary>
        /// The processors with the arguments their commands pass (the commands themselves override WPF
        /// handlers and cannot load here): the bytes handed to the group, checksum and tail included.
        /// </summary>
        [Theory]
        [InlineData("IDUPowerCtrlCmd on", "AAAA83E502216F000101")]
        [InlineData("IDUTempSettingCtrlCmd 21.0", "AAAA84E50221730003D200")]
        [InlineData("IDUUnitSwitchCmd Fahrenheit", "AAAA82480208020101")]
        [InlineData("ClearIDUAddressCmd", "AAAA85480208000F01000000", "AAAA85480208000F02000000")]
        public void ProcessorHandsWholeFramesToTheGroup(string job, params string[] expected)
        {
            // Address 2 shows up as the fifth byte of each expected frame. For example, the
            // temperature 210 is written low byte first as D2 00.
            var grp = new CanGroup { Addr = 2 };
            var groups = new List<IDeviceGroupCallback> { grp };
            switch (job)
            {
                case "IDUPowerCtrlCmd on": CANDeE5CmdProcessor.CreateBoolFrame(grp, 0x21, 0x6F, true, 0); break;
                case "IDUTempSettingCtrlCmd 21.0": CANDeE5CmdProcessor.CreateWordFrame(grp, 0x21, 0x73, 210); break;
                case "IDUUnitSwitchCmd Fahrenheit": CANDe48CmdProcessor.CreateShortFrame(groups, 2, 1); break;
                case "ClearIDUAddressCmd":
                    CANDe48CmdProcessor.CreateLongFrame(groups, 0x00, 0x01);
                    CANDe48CmdProcessor.CreateLongFrame(groups, 0x00, 0x02);
                    break;
            }

            // f[..^2] leaves out the last two bytes, so the expected hex covers everything before
            // them. IsWholeCanFrame then checks the full frames, last two bytes included.
            Assert.Equal(expected, grp.Out.Select(f => Convert.ToHexString(f[..^2])));
            Assert.All(grp.Out, f => Assert.True(IsWholeCanFrame(f)));
        }

        /// <summary>The 66 (protocol change) frame's reader takes its IP byte and two address bytes.</summary>
        [Fact]
        public void ProtocolChangeFrameIsReadWhole()
        {
            // Passing true to CreateInstance lets the type's non-public parameterless constructor
            // be used.
            var worker = (IWorker)Activator.CreateInstance(typeof(CAN).Assembly.GetType("CANLib.FuncCodex66"), true);
            var reader = new BinaryReader(new MemoryStream(new byte[] { 0x21, 0x01, 0x02 }));
            // The reader must take exactly the three bytes it was given: the IP byte and the two
            // address bytes.
            Assert.True(worker.Read(reader, 3, null, null));
            Assert.Equal(3, reader.BaseStream.Position);
        }

        [Fact]
        public void SelectingAUnitAsksItThroughTheProgramsSendCmd()
        {
            lock (Host.Sent) Host.Sent.Clear();
            // As MWindow does when a unit is selected in the device tree.
            CANDeF6CmdProcessor.CreateByteFrame(Host, 5, 0x21, 0x12, 0x07, 0x00);

            // The arguments 5, 0x21, 0x12, 0x07, 0x00 come out as 05 21 12 00 07, so the last two
            // appear in reverse order.
            byte[] sent = Host.Sent.Single();
            Assert.Equal("AAAA82F60521120007", Convert.ToHexString(sent[..^2]));
            Assert.True(IsWholeCanFrame(sent));
        }
    }
}
