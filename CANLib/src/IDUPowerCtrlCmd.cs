/*
 * Switches a set of IDUs off or on. The dialog offers keys 0 and 1 with localized labels, and the
 * chosen key becomes a bool E5 frame sent to every device in the set.
 */
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;

namespace CANLib
{
    public class IDUPowerCtrlCmd : CANDeCommand
    {
        #region data members
        /// <summary>
        /// Each Value is the callback through which frames for its Key device are sent.
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;  //Key:设备，Value:此模式是否可用
        protected readonly int _dataIndex = 0x1F00;
        #endregion

        #region Constructors
        public IDUPowerCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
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

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>{
                {0,  CAN.DevCmdCallback.FindResource("Off")},
                {1, CAN.DevCmdCallback.FindResource("On")}
            };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUPowerSetting");
        }

        /// <summary>
        /// Key 0 sends false and any other selection sends true. Each frame goes to its device's
        /// address through that device's callback.
        /// </summary>
        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var device in _idusInfo)
            {
                if (sel == 0)
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(device.Value, device.Key.DevInfo.IpAddress, 0x6F, false, 0);
                }
                else
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(device.Value, device.Key.DevInfo.IpAddress, 0x6F, true, 0);
                }
            }
        }
        #endregion
    }
}
