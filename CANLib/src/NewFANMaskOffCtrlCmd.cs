/*
 * Builds an Unmask/Mask dialog captioned by the "MaskOff" resource and applies the choice to each
 * device in the map. "Unmask" (key 0) builds a false frame and "Mask" (key 1) builds a true frame.
 * Both use the operation-limit control code with final argument 7. That argument is what sets this
 * command apart from the mask commands that pass 6 and 5.
 */
namespace CANLib
{
	using InterfaceLib;
    using System.Collections.Generic;
	public class NewFANMaskOffCtrlCmd : CANDeCommand
	{
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 31495;
        public NewFANMaskOffCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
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
            return CAN.DevCmdCallback.FindResource("MaskOff");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // The map is enumerated directly, so changing it while this loop runs makes MoveNext
            // throw InvalidOperationException.
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                // Any nonzero key counts as "Mask".
                if (sel == 0)
                {
                    //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)false, 7);
                }
                else
                {
                    //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)true, 7);
                }
            }
        }
    }
}
