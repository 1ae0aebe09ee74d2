/*
 * Offers Unmask/Mask options captioned by the "NewFANRemoteCtrlMode" resource. For every device in
 * the map it builds a boolean frame with the operation-limit control code and a final argument of
 * 2. Key 0 gives false and any other key gives true.
 */
namespace CANLib
{
	using System.Collections.Generic;
	using InterfaceLib;
	public class NewFANRemoteMaskCtrlCmd : CANDeCommand
	{
	    /// <summary>
	    /// Each device is paired with the callback its frame is built through, and the device's IP
	    /// address is the target.
	    /// </summary>
	    protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
		public NewFANRemoteMaskCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
		{
            this._idusInfo = idusInfo;
		}
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
           var dicValues = new Dictionary<int, string> {
                {0,CAN.DevCmdCallback.FindResource("Unmask") },
                {1,CAN.DevCmdCallback.FindResource("Mask") }
            };

            return dicValues;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANRemoteCtrlMode");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                // Key 0 ("Unmask") selects false. Every other key, normally 1 ("Mask"), selects
                // true, always with final argument 2.
                if (sel == 0)
                {
                    //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)false, 2);
                }
                else
                {
                    //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)true, 2);
                }
            }
        }
	}
}
