/*
 * Offers Unmask/Mask options captioned by the "NewFANRemoteLock" resource. For every device in the
 * map it builds a boolean frame with the operation-limit control code and a final argument of 4.
 * Key 0 maps to false and any other key maps to true. The class is internal, so only its own
 * assembly can create it.
 */
namespace CANLib
{
    using InterfaceLib;
    using System.Collections.Generic;
    internal class NewFANRemoteLockCtrlCmd : CANDeCommand
    {
        /// <summary>
        /// Each entry yields one frame. The value is the callback that builds it, and the key gives
        /// the IP address.
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        public NewFANRemoteLockCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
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
            return CAN.DevCmdCallback.FindResource("NewFANRemoteLock");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            var enumIdu = _idusInfo.GetEnumerator();
            while (enumIdu.MoveNext())
            {
                // Only key 0 builds a false frame; for example, key 1 builds a true frame with
                // final argument 4.
                if (sel == 0)
                {
                    //关闭
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value,
                            enumIdu.Current.Key.DevInfo.IpAddress,
                            CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT, (bool)false,
                            4);
                }
                else
                {
                    //打开
                    CANDeE5CmdProcessor.CreateBoolFrame(enumIdu.Current.Value,
                            enumIdu.Current.Key.DevInfo.IpAddress,
                            CANDEControlCode.RS485_CMD_NEW_FAN_OPERATION_LIMIT, (bool)true,
                            4);
                }
            }
        }
    }
}
