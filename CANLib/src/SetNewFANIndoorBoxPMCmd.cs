/*
 * Offers the choices that protocol metadata defines for parameter 32013. On confirm, it sends the
 * chosen key to every device in the dictionary as a byte frame with arguments 125 and 13.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 新风内机PM2.5超标洗化模式设置
    /// </summary>
    public class SetNewFANIndoorBoxPMCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;


        protected readonly int _dataIndex = 32013;

        public SetNewFANIndoorBoxPMCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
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
            // The first value-field map of parameter 32013 supplies both the displayed labels and
            // the key values that get sent.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANIndoorBoxPMSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // One frame per device with final argument 13; an empty dictionary sends nothing.
                CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 13);
            }
        }
    }
}
