/*
 * Offers power off and power on choices and applies the choice to each device in the map. Each
 * device gets a boolean frame with the operation-limit control code and a final argument of 0. Key
 * 0 ("Poweroff") yields false, and any other key yields true.
 */
namespace CANLib
{
	using InterfaceLib;
    using System.Collections.Generic;
	public class NewFANPowerCtrlCmd : CANDeCommand
	{
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 31488;
        public NewFANPowerCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            this._idusInfo = idusInfo;
        }

             protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Key 0 ("Poweroff") becomes false and key 1 ("Poweron") becomes true in
            // OnSettingHandlerInternal.
            var dicValues = new Dictionary<int, string> {
                {0,CAN.DevCmdCallback.FindResource("Poweroff") },
                {1,CAN.DevCmdCallback.FindResource("Poweron") }
            };

            return dicValues;
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANPowerCtrl");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
             // Each frame goes through the callback paired with its device, so devices paired with
             // different callbacks are handled separately, one frame per entry.
             var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                if (sel == 0)
                {
                    //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)false, 0);
                }
                else
                {
                    //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)true, 0);
                }
            }
        }
    }
}
