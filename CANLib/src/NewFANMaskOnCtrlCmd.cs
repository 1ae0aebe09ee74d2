/*
 * Offers Unmask/Mask options captioned by the "MaskOn" resource. For each device in the map it
 * builds a boolean frame with the operation-limit control code and a final argument of 6. Key 0
 * gives false and any other key gives true.
 */
namespace CANLib
{
	using InterfaceLib;
    using System.Collections.Generic;
	public class NewFANMaskOnCtrlCmd : CANDeCommand
	{
        /// <summary>
        /// Device-to-callback pairs. The callback builds the frame, and the device key supplies the
        /// target IP address.
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 31494;
        public NewFANMaskOnCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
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
            return CAN.DevCmdCallback.FindResource("MaskOn");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // An empty map builds no frame. With three devices, three frames are built, one per
            // device, each with its own IP address.
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                if (sel == 0)
                {
                                        //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)false, 6);
                }
                else
                {
                        //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)true, 6);
                }
            }
        }

    }
}
