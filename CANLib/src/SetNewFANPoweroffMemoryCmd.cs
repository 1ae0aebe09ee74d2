/*
 * Offers two localized choices and sends the result to every device in the dictionary as a boolean
 * frame with arguments 123 and 10. Nothing is read back, so the dialog starts with an empty
 * current value.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 新版新风断电记忆功能
    /// </summary>
    public class SetNewFANPoweroffMemoryCmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;


        public SetNewFANPoweroffMemoryCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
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
            // Key 0 maps to the "WaitingOn" resource and key 1 to "Recover";
            // OnSettingHandlerInternal turns these keys into false and true.
            return new Dictionary<int, string> { { 0, CAN.DevCmdCallback.FindResource("WaitingOn") }, 
                 { 1, CAN.DevCmdCallback.FindResource("Recover") }};
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANPoweroffMemory");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // Only 0 yields false, and every other selection, including 1, yields true, so
                // each device receives exactly one frame.
                if (sel == 0)
                    CANDeE5CmdProcessor.CreateBoolFrame(kv.Value, kv.Key.DevInfo.IpAddress, 123, false, 10);
                else
                    CANDeE5CmdProcessor.CreateBoolFrame(kv.Value, kv.Key.DevInfo.IpAddress, 123, true, 10);
            }
        }
    }
}
