/*
 * Sends a HoriSwing setting, chosen from the protocol's value field, to every IDU in the set as an
 * E5 byte frame.
 */
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;

namespace CANLib
{ 
    public class IDUHoriSwingCtrlCmd : CANDeCommand
    {
        #region data members
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;  //Key:设备，Value:此模式是否可用
        protected readonly int _dataIndex = 0x7103;
        #endregion

        #region Constructors
        public IDUHoriSwingCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) 
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }
        #endregion

        #region overrides
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return string.Empty;
        }

        /// <summary>
        /// The choices are the first value field of parameter item _dataIndex, returned as
        /// ProtocolMeta provides it.
        /// </summary>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("HoriSwingSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var device in _idusInfo)
            {
                // The selection is cast to a byte, so only its low eight bits are sent, and every
                // device gets the same value.
                CANDeE5CmdProcessor.CreateByteFrame(device.Value, device.Key.DevInfo.IpAddress, 0x71, (byte)sel, 3);
            }
        }
        #endregion
    }
}
