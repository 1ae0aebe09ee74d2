/*
 * Offers Unmask/Mask options captioned by the "NewFANRemoteSwitch" resource. For each device in
 * the map it builds a boolean frame with the operation-limit control code and a final argument of
 * 3. Key 0 maps to false and any other key maps to true.
 */
namespace CANLib
{
	using System.Collections.Generic;
	using InterfaceLib;
	public class NewFANRemoteMaskSwitchCtrlCmd : CANDeCommand
	{

        /// <summary>
        /// Map from each target device to the group callback used to build its frame. The key's IP
        /// address is the destination.
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
		public NewFANRemoteMaskSwitchCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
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
            return CAN.DevCmdCallback.FindResource("NewFANRemoteSwitch");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                // For example, choosing "Mask" (key 1) builds one true frame with final argument 3
                // per device, while key 0 builds false frames.
                if (sel == 0)
                {
                    //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value,
                            enumIdu.Current.Key.DevInfo.IpAddress,
                            CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT, (bool)false,
                            3);
                }
                else
                {
                    //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value,
                            enumIdu.Current.Key.DevInfo.IpAddress,
                            CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT, (bool)true,
                            3);
                }
            }
        }
	}
}
