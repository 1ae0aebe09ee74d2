/*
 * Lets the user pick a control mode from protocol metadata and writes the chosen option key as one
 * byte to every device in the map. Each write uses CreateByteFrame, the new-fan control-setting
 * code and a final argument of 0.
 */
namespace CANLib
{
	using InterfaceLib;
    using System.Collections.Generic;
	public class NewFANCtrlModeCtrlCmd : CANDeCommand
	{
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        /// <summary>
        /// Parameter index looked up in protocol metadata for the option list. 32000 fits within
        /// the ushort cast in GetOptions.
        /// </summary>
        protected readonly int _dataIndex = 32000;
        public NewFANCtrlModeCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            this._idusInfo = idusInfo;
        }

       

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The options are the first value-field table of that parameter, so the choices
            // offered are whatever the metadata defines.
            return protMeta.GetParamItemMeta((ushort)this._dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANCtrlMode");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
             var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                // The option key goes out unchanged as a byte; for example, key 2 is written as 2
                // to each device.
                CANDeE5CmdProcessor.CreateByteFrame(enumIdu.Current.Value,
                                                        enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_CTRL_SETTING,
                                (byte)sel, 0);
            }
        }
    }
}
