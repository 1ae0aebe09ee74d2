/*
 * Defines a two-option command, Invalid or CleanOrder, that sends one bool frame to each device in
 * a device-to-group map. Each frame goes to that device's IP address with 0x7B and 0x09, and the
 * caption and labels come from CAN.DevCmdCallback.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 室全交换换网指令
    /// </summary>
    public class NewFANCancelFilterNetChangeCtrlCmd : CANDeCommand
    {
        #region Private Members
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        #endregion

        public NewFANCancelFilterNetChangeCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        #region Override Methods
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string> { { 0, CAN.DevCmdCallback.FindResource("Invalid") }, { 1, CAN.DevCmdCallback.FindResource("CleanOrder") } };
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANCancelFilterNetChangeTip");
        }
        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var item in _idusInfo)
            {
                // Key 0 sends false, and any other key, which here can only be 1, sends true. An
                // empty map sends nothing.
                if (sel == 0)
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, 0x7B, false, 0x09);
                else
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, 0x7B, true, 0x09);
            }
        }
        #endregion
    }
}
