/*
 * Internal command offering two modes, keys 1 and 2, and broadcasting the choice. For each
 * (Device, device group) pair given at construction, it sends one E5 byte frame to that pair's
 * group. The frame uses the device's DevInfo.IpAddress as the CAN1 address, data type 0x71 and
 * begin position 55.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    class ConstTempCtrlCmd : CANDeCommand
    {
        #region 构造函数
        public ConstTempCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }
        #endregion

        #region 成员
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        #endregion

        #region "虚函数重写"

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            Dictionary<int, string> dictionarySel = new Dictionary<int, string>
                {
                    {1,CAN.DevCmdCallback.FindResource("Mode1")},
                    {2,CAN.DevCmdCallback.FindResource("Mode2")}
                };
            return dictionarySel;
        }
        /// <summary>
        /// An empty dictionary sends nothing. With three entries and mode 2, three frames go out,
        /// each carrying control byte 2 and its own device's address.
        /// </summary>
        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (KeyValuePair<Device, IDeviceGroupCallback> item in _idusInfo)
            {
                if (sel != 0)
                {
                    CANDeE5CmdProcessor.CreateByteFrame(item.Value, item.Key.DevInfo.IpAddress, 0x71, (byte)sel, 55);
                }

            }
        }
        #endregion

    }
}
