/*
 * Offers three localized modes and sends the chosen key to every device in the dictionary as a
 * byte frame with arguments 125 and 14. Nothing is read back, so the dialog starts empty.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 新风正负压功能设置
    /// </summary>
    public class SetPlusMinusPressureCmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;


        public SetPlusMinusPressureCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Keys 1, 2 and 3 map to the normal, plus and minus pressure resources, and these keys
            // are the byte values sent.
            return new Dictionary<int, string> { { 1, CAN.DevCmdCallback.FindResource("NormalMode") }, 
                 { 2, CAN.DevCmdCallback.FindResource("PlusPressureMode") },
                  { 3, CAN.DevCmdCallback.FindResource("MinusPressureMode") }};
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("PlusMinusPressure");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // The guard skips 0, which is not among the offered keys, so any offered mode
                // produces one frame per device.
                if (sel != 0)
                    CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 14);
            }
        }
    }
}
