/*
 * Sets a maximum relative humidity percentage on every device in the dictionary. The user picks 1
 * to 100 with a "%" unit label, and each device gets a byte frame with arguments 124 and 1.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 室外机中的最大相对湿度（百分比）设置
    /// </summary>
    public class SetOutdoorMaxRelaHumidityCmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        public SetOutdoorMaxRelaHumidityCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {

            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        public override string GetUnitTxt()
        {
            // Shown beside the value so a choice of 60 reads as 60 %.
            return "%";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            var ret = new Dictionary<int, string>();
            // Range 1 to 100 inclusive, so 100 entries; 0 is not offered.
            for (int i = 1; i <= 100; i++)
            {
                ret.Add(i, i.ToString());
            }

            return ret;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("OutdoorRelaHum");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // A selection of 0 sends no frame at all. Since the options start at 1, every
                // offered value gets through to each device.
                if (sel != 0)
                    CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 124, (byte)sel, 1);
            }
        }
    }
}
