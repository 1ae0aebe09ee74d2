/*
 * Five nearly identical dialog commands, each setting one software group number on every device in
 * a dictionary. Each one offers the values 0 to 255 and shows no current value. When the user
 * confirms, it sends the chosen value as a byte frame to each device. The frame always carries 125
 * as its third argument. The classes differ only in the final frame argument (4, 5, 6, 7 or 8),
 * the caption resource key, and whether GetCurrentCaption is overridden to return an empty string.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 新版新风组号通讯设置[1]
    /// </summary>
    public class SetNewFANSoftwareGroupNum1Cmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        /// <summary>
        /// Rebuilt from scratch on every GetOptions call, so it holds 256 entries, keys 0 to 255,
        /// each paired with its decimal text.
        /// </summary>
        protected Dictionary<int, string> _options;

        public SetNewFANSoftwareGroupNum1Cmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

            // Each key's DevInfo.IpAddress addresses one frame, and the paired callback is handed
            // to the frame builder for that device.
            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // Nothing is read back from the devices, so the dialog opens with an empty current
            // value.
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            _options = new Dictionary<int, string>();
            // The range stops at 255 so every key survives the byte cast in
            // OnSettingHandlerInternal unchanged; for example, choosing 200 sends byte 200.
            for (int i = 0; i < 256; i++)
            {
                _options.Add(i, i.ToString());
            }
            return _options;
        }

        protected override string GetDlgCaption()
        {
            // The caption key ends in this class's group number, 1 here and 2 to 5 in the classes
            // below.
            return CAN.DevCmdCallback.FindResource("NewFANSoftwareGroupNum1");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // One frame per dictionary entry, so an empty dictionary sends nothing.
            foreach (var kv in _idusInfo)
            {
                // The final argument, 4 here, sits where SetVaccumizeModeCmd passes
                // CANFrameHelper.DebugKeysPos, and it is the only frame argument that differs
                // between the five classes.
                CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 4);
            }
        }
    }

    /// <summary>
    /// 新版新风组号通讯设置[2]
    /// </summary>
    public class SetNewFANSoftwareGroupNum2Cmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        protected Dictionary<int, string> _options;

        public SetNewFANSoftwareGroupNum2Cmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return string.Empty;
        }
        /// <summary>
        /// Classes 2 to 5 override GetCurrentCaption to return an empty string, which class 1 does
        /// not.
        /// </summary>
        public override string GetCurrentCaption()
        {
            return string.Empty;
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            _options = new Dictionary<int, string>();
            for (int i = 0; i < 256; i++)
            {
                _options.Add(i, i.ToString());
            }
            return _options;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANSoftwareGroupNum2");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // Same frame as class 1 except for the final argument, 5.
                CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 5);
            }
        }
    }

    /// <summary>
    /// 新版新风组号通讯设置[3]
    /// </summary>
    public class SetNewFANSoftwareGroupNum3Cmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        protected Dictionary<int, string> _options;

        public SetNewFANSoftwareGroupNum3Cmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return string.Empty;
        }
        public override string GetCurrentCaption()
        {
            return string.Empty;
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            _options = new Dictionary<int, string>();
            for (int i = 0; i < 256; i++)
            {
                _options.Add(i, i.ToString());
            }
            return _options;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANSoftwareGroupNum3");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // Same frame as class 1 except for the final argument, 6.
                CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 6);
            }
        }
    }

    /// <summary>
    /// 新版新风组号通讯设置[4]
    /// </summary>
    public class SetNewFANSoftwareGroupNum4Cmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        protected Dictionary<int, string> _options;

        public SetNewFANSoftwareGroupNum4Cmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return string.Empty;
        }
        public override string GetCurrentCaption()
        {
            return string.Empty;
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            _options = new Dictionary<int, string>();
            for (int i = 0; i < 256; i++)
            {
                _options.Add(i, i.ToString());
            }
            return _options;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANSoftwareGroupNum4");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // Same frame as class 1 except for the final argument, 7.
                CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 7);
            }
        }
    }

    /// <summary>
    /// 新版新风组号通讯设置[5]
    /// </summary>
    public class SetNewFANSoftwareGroupNum5Cmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        protected Dictionary<int, string> _options;

        public SetNewFANSoftwareGroupNum5Cmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return string.Empty;
        }
        public override string GetCurrentCaption()
        {
            return string.Empty;
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            _options = new Dictionary<int, string>();
            for (int i = 0; i < 256; i++)
            {
                _options.Add(i, i.ToString());
            }
            return _options;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANSoftwareGroupNum5");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // Same frame as class 1 except for the final argument, 8.
                CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 8);
            }
        }
    }
}
