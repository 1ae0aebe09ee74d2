/*
 * Lets the user pick a fan speed from protocol metadata and writes the chosen key as a byte to
 * every device in the map. It uses the same control-setting code as the control-mode command, but
 * with a final argument of 1 instead of 0.
 */
namespace CANLib
{
    using InterfaceLib;
    using System.Collections.Generic;
    public class NewFANSpeedSettingCtrlCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        /// <summary>
        /// Parameter index whose first value-field table supplies the speed options. 32001 fits
        /// within the ushort cast.
        /// </summary>
        protected readonly int _dataIndex = 32001;
        public NewFANSpeedSettingCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            this._idusInfo = idusInfo;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return protMeta.GetParamItemMeta((ushort)this._dataIndex).ValueFields[0];
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("SpeedSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                // The key is written unchanged as a byte; for example, key 3 goes to every device
                // as 3.
                CANDeE5CmdProcessor.CreateByteFrame(enumIdu.Current.Value,
                                                        enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_CTRL_SETTING,
                                (byte)sel, 1);
            }
        }
    }
}
