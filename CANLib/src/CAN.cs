using System.Collections.Generic;
using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// CAN协议处理: cuts CAN frames, hands each to the reader of its function code and offers the
    /// CAN commands and debug page.
    /// </summary>
    public class CAN : ProtocolBase
    {
        protected static IDeCommandCallback _devCmdCallback;

        /// <summary>
        /// Count of identity bytes (type 16 data from position 0) that an F6 request asks an
        /// unknown device for: template version, device version and device id, 2 bytes each.
        /// </summary>
        public static readonly byte FillCmdByteMask = 0x06;

        /// <summary>
        /// Key the debug page is registered under: the protocol's Type_Id. DebugPageContents.GetPageContent
        /// drops the "_version" part of a protocol id such as CAN_*_10 to find it.
        /// </summary>
        public const string DebugPageContentKey = "CAN_*";

        /// <summary>
        /// One reader per function code for the whole session, so the readers that keep state
        /// (clock adjustment, peekers) keep it between frames.
        /// </summary>
        private static readonly Dictionary<byte, IWorker> _workers = new Dictionary<byte, IWorker>
        {
            { 0x24, FuncCodex24.CreateFC24Instance() },
            { 0x47, new FuncCodex47() },
            { 0x48, new FuncCodex48() },
            { 0x54, new FuncCodex54() },
            { 0x55, new FuncCodex55() },
            { 0x56, new FuncCodex56() },
            { 0x57, new FuncCodex57() },
            { 0x65, new FuncCodex65() },
            { 0x66, new FuncCodex66() },
            { 0x67, new FuncCodex67() },
            { 0x77, new FuncCodex77() },
            { 0xA6, new FuncCodexA6() },
            { 0xA7, new FuncCodexA7() },
            { 0xB7, new FuncCodexB7() },
            { 0xD6, new FuncCodexD6() },
            { 0xE4, new FuncCodexE4() },
            { 0xE5, new FuncCodexE5() },
            { 0xE6, new FuncCodexE6() },
            { 0xE7, new FuncCodexE7() },
            { 0xF6, new FuncCodexF6() },
            { 0xF7, new FuncCodexF7() },
        };

        public CAN()
        {
            _dispInfo.FrameFunctionInternal = CANFrameHelper.ReadCANFrame;
            _dispInfo.FrameMinLength = CANFrameHelper.CanFrameMinLength;
            _dispInfo.ProtocolID = "*";
        }

        public static IDeCommandCallback DevCmdCallback
        {
            get
            {
                return _devCmdCallback;
            }
        }

        /// <summary>
        /// Frame: AA AA | 0x80|data count | function code | CAN2 | CAN1 | data type | data | XOR | FF.
        /// The reader of the function code reads on from CAN2.
        /// </summary>
        protected override void Dispatch(byte[] framedData)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(framedData));
            reader.ReadBytes(2);
            int dataCount = reader.ReadByte() & CANFrameHelper.CanDataLengthMask;
            byte functionCode = reader.ReadByte();
            IWorker worker;
            if (_workers.TryGetValue(functionCode, out worker))
            {
                worker.Read(reader, dataCount, _devices, _dDevDataUpdated);
            }
        }

        /// <summary>
        /// 构造UI交互命令
        /// </summary>
        public override void InitializeUICmds(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
        {
            // Stored statically because the commands, dialogs and FuncCodexHelper read it through
            // CAN.DevCmdCallback.
            _devCmdCallback = iDeCommandCallback;
            iDeCommandCallback.RegisterCmd(InitDebugCmds());
        }

        /// <summary>
        /// 扩展后调试界面
        /// </summary>
        public override void InitializeDebugPageContentEx(IDeCommandCallback iDeCommandCallback, ref IDeviceGroupCallback iDevGroupCallback)
        {
            iDeCommandCallback.RegisterDebugPageContentEx(DebugPageContentKey, new UIPartCreator<DebugPageContent>());
        }

        private DeCommands InitDebugCmds()
        {
            DeCommands deCmds = new DeCommands();
            deCmds.Name = DevCmdCallback.FindResource("Parametersettings");

            deCmds.SubCommands.Add("ControlIDU", new ControlIDUsCmd(_devCmdCallback));
            deCmds.SubCommands.Add("IDUSettings", new IDUSettingsCmd(_devCmdCallback));
            deCmds.SubCommands.Add("SystemSettings", new SystemSettingsCmd(_devCmdCallback));
            deCmds.SubCommands.Add("SK6SystemSettings", new SK6SystemSettingsCmd(_devCmdCallback));
            deCmds.SubCommands.Add("Demand", new DemandCmd(_devCmdCallback));
            deCmds.SubCommands.Add("ResetODU", new ResetODUCmd(_devCmdCallback));
            deCmds.SubCommands.Add("ResetIDUsProjectNumber", new ResetIDUsProjectNumberCmd(_devCmdCallback));
            deCmds.SubCommands.Add("IDUProjectNOResolveCollision", new IDUProjectNOResolveCollisionCmd(_devCmdCallback));

            return deCmds;
        }

        /// <summary>
        /// 内部重置人口接口,让每个插件可以决定自己重置那些资源
        /// </summary>
        protected override void ResetInternal()
        {
            base.ResetInternal();
            IDUProjectNOMgr.Reset();
        }

        protected override void RemoveDeviceInternal(Device dev)
        {
            base.RemoveDeviceInternal(dev);
            IDUProjectNOMgr.RemoveDevice(dev);
        }
    }
}
