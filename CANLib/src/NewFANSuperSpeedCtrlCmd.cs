/*
 * Offers super-speed off and on choices and applies the choice to each device in the map. Each
 * device gets a boolean frame with the operation-limit control code and a final argument of 1. Key
 * 0 ("NewFANSuperSpeedOff") gives false, and any other key gives true.
 */
namespace CANLib
{
	using InterfaceLib;
    using System.Collections.Generic;
	public class NewFANSuperSpeedCtrlCmd : CANDeCommand
	{
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 31489;
        public NewFANSuperSpeedCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            this._idusInfo = idusInfo;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Key 0 means off and key 1 means on. These keys match the branch test in
            // OnSettingHandlerInternal.
            var dicValues = new Dictionary<int, string> {
                {0,CAN.DevCmdCallback.FindResource("NewFANSuperSpeedOff") },
                {1,CAN.DevCmdCallback.FindResource("NewFANSuperSpeedOn") }
            };

            return dicValues;
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANSuperSpeed");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // An empty map builds nothing. Otherwise each device gets exactly one frame through
            // its own paired callback.
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                if (sel == 0)
                {
                    //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)false, 1);
                }
                else
                {
                    //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)true, 1);
                }
            }
        }
    }
}
