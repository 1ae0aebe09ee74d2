/*
 * Offers Unmask/Mask options captioned by the "MaskTime" resource. For every device in the map it
 * builds a boolean frame with the operation-limit control code and a final argument of 5. Key 0
 * maps to false and any other key maps to true.
 */
namespace CANLib
{
    using InterfaceLib;
    using System.Collections.Generic;
    public class NewFANMaskTimingCtrlCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 31493;
        public NewFANMaskTimingCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            this._idusInfo = idusInfo;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Key 0 is "Unmask" and key 1 is "Mask". These are the values OnSettingHandlerInternal
            // compares against.
            var dicValues = new Dictionary<int, string>
            {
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
            return CAN.DevCmdCallback.FindResource("MaskTime");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                // For example, choosing key 1 builds a true frame with final argument 5 for each
                // device, and key 0 builds a false one.
                if (sel == 0)
                {
                    //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value,
                            enumIdu.Current.Key.DevInfo.IpAddress,
                            CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT, (bool)false,
                            5);
                }
                else
                {
                    //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value,
                            enumIdu.Current.Key.DevInfo.IpAddress,
                            CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT, (bool)true,
                            5);
                }
            }
        }
    }
}
