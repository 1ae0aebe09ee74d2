/*
 * Presents an allow/disable choice for the health function and applies it to every device in the
 * map. Each device gets a boolean frame with the operation-limit control code and a final argument
 * of 11. Key 0 ("Allowed") yields false, and any other key, including 1 ("DisableHealth"), yields
 * true.
 */
namespace CANLib
{
	using InterfaceLib;
    using System.Collections.Generic;
	public class NewFANDisableHealthFunCtrlCmd : CANDeCommand
	{
        /// <summary>
        /// Maps each device to its callback. Each entry produces one frame, built through the
        /// callback and addressed by the key's IP address.
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 31499;
        public NewFANDisableHealthFunCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            this._idusInfo = idusInfo;
        }

           protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
             var dicValues = new Dictionary<int, string> {
                {0,CAN.DevCmdCallback.FindResource("Allowed") },
                {1,CAN.DevCmdCallback.FindResource("DisableHealth") }
            };

            return dicValues;
        }
             /// <summary>
             /// No value is read from the devices, so the initial display value is empty.
             /// </summary>
             protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANDisableHealthFun");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                // Only key 0 takes the false branch, so an unexpected key such as 5 is treated
                // like 1.
                if (sel == 0)
                {
                    //可以
                CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                    CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)false, 11);
                }else
                {
                //不可以
                        CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)true, 11);
                }
            }
        }
    }
}
