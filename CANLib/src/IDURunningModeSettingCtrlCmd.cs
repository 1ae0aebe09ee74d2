/*
 * Setting command for a device parameter. It lists the options that the protocol metadata gives
 * for index 0x7100, takes its dialog caption from the "RunningModeSetting" resource, and starts
 * with an empty display value. For the chosen option, it builds one byte frame with code 0x71 for
 * every device in the map it was given.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;

namespace CANLib
{
    public class IDURunningModeSettingCtrlCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 0x7100;

        public IDURunningModeSettingCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<Int32, string> GetOptions(ProtocolMeta protMeta)
        {
            // Uses the first value-field dictionary of item 0x7100, which maps each option's
            // number to its text.
            return protMeta.GetParamItemMeta((UInt16)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("RunningModeSetting") as String;
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (KeyValuePair<Device, IDeviceGroupCallback> e in _idusInfo)
            {
                // One frame per device, built from its group callback and its IP, with the
                // selected index as a byte followed by 0x00.
                CANDeE5CmdProcessor.CreateByteFrame(e.Value, e.Key.DevInfo.IpAddress, 0x71, (Byte)sel, 0x00);
            }
        }
    }
}
