/*
 * Offers a two-choice dialog and applies the choice to every indoor device in the supplied map.
 * For each device it builds a boolean frame with CreateBoolFrame, the operation-limit control code
 * and a final argument of 12. Option key 0 becomes false and any other key becomes true.
 */
namespace CANLib
{
    using InterfaceLib;
    using System.Collections.Generic;
    public class NewFANCleanEngineeringNumCtrlCmd : CANDeCommand
    {
        /// <summary>
        /// Pairs each target device with the group callback its frame is built through. The key
        /// supplies the IP address for that frame.
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        public NewFANCleanEngineeringNumCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            this._idusInfo = idusInfo;
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Keys 0 and 1 are the values OnSettingHandlerInternal tests, so "NoRequired" yields
            // false and "Clear" yields true.
            var dicValues = new Dictionary<int, string> {
                {0,CAN.DevCmdCallback.FindResource("NoRequired") },
                {1,CAN.DevCmdCallback.FindResource("Clear") }
            };

            return dicValues;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANCleanEngineeringNum");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // An empty map builds no frame. Otherwise each entry gets exactly one frame, in
            // dictionary enumeration order.
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                if (sel == 0)
                {
                    //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)false, 12);
                }
                else
                {
                    //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value, enumIdu.Current.Key.DevInfo.IpAddress,
                                                        CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT,
                                (bool)true, 12);
                }
            }
        }
    }
}
