/*
 * Offers the values listed in the protocol metadata for parameter 32002 and sends the chosen key
 * as an unsigned tiny-int byte to every indoor unit in the dictionary. Every selection is sent,
 * including 0. The initial display value is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;

namespace CANLib
{
    public class SetNewFANIndoorAirLevelCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 32002;

        public SetNewFANIndoorAirLevelCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return String.Empty;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The first value field supplies both the keys sent and their labels.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANIndoorAirQty");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (KeyValuePair<Device, IDeviceGroupCallback> item in this._idusInfo)
            {
                // No check for 0 here, so every key, including 0, is sent; keys above 255 wrap in
                // the byte cast.
                CANDeE5CmdProcessor.CreateByteFrame(item.Value, item.Key.DevInfo.IpAddress, (byte)DataType.UTINYINT, (byte)sel, (byte)FlagBit.INDOOR_FAHREN_AIR);
            }
        }
    }
}
