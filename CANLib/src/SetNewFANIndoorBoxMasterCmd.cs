/*
 * Offers the choices that protocol metadata defines for parameter 32010. On confirm, it sends the
 * chosen key to every device in the dictionary as a byte frame with arguments 125 and 10.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 新风内机主机设置
    /// </summary>
    public class SetNewFANIndoorBoxMasterCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;


        protected readonly int _dataIndex = 32010;

        public SetNewFANIndoorBoxMasterCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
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
            // Options come from the first value-field map of the parameter's metadata, so those
            // keys are what the dialog returns as the selection. 32010 fits a ushort without
            // change.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANIndoorBoxMasterSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var kv in _idusInfo)
            {
                // The selected key is narrowed to a byte, one frame per device, with final
                // argument 10.
                CANDeE5CmdProcessor.CreateByteFrame(kv.Value, kv.Key.DevInfo.IpAddress, 125, (byte)sel, 10);
            }
        }
    }

}
