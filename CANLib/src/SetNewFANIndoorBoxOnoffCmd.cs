/*
 * Offers the choices that protocol metadata defines for parameter 32009. On confirm, it sends the
 * chosen key to every device in the dictionary as a byte frame with arguments 125 and 9.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 新风内机机组开关机设置
    /// </summary>
    public class SetNewFANIndoorBoxOnoffCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;


        protected readonly int _dataIndex = 32009;

        public SetNewFANIndoorBoxOnoffCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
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
            // The first value-field map of parameter 32009 supplies both the displayed labels and
            // the key values that get sent.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANIndoorBoxOnoffSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // One frame per device with final argument 9, one less than
                // SetNewFANIndoorBoxMasterCmd uses.
                CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 9);
            }
        }
    }
}
