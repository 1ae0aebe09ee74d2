/*
 * Offers the values listed in the protocol metadata for parameter 8457 and sends the chosen key as
 * a debug-key byte to every indoor unit in the dictionary. A key of 0 sends nothing. Both the
 * initial display value and the unit text are empty. The flag position differs from the cool
 * variant.
 */
using System;
using System.Collections.Generic;

using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// IDUÄ£ÊúÖÆÈÈ»·Î»ÒÆÖµµ÷Õû
    /// </summary>
    public class SetIDUBackWindTsorHeatAdjustValueCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected ParamItemMeta _paramItemMeta;
        protected Dictionary<int, string> _options;

        protected readonly int _dataIndex = 8457;

        public SetIDUBackWindTsorHeatAdjustValueCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return String.Empty;
        }

        public override string GetUnitTxt()
        {
            return string.Empty;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The first value field is returned as is; its keys become the bytes sent and its
            // texts the labels.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUBackWindTsorHeatAdjustedValue");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (KeyValuePair<Device, IDeviceGroupCallback> item in this._idusInfo)
            {
                // Checked per unit, so a selection of 0 sends to none of them.
                if (sel != 0)
                {
                    // The key is cast to a byte, so keys above 255 wrap.
                    CANDeE5CmdProcessor.CreateByteFrame(item.Value, item.Key.DevInfo.IpAddress, (byte)DataType.DEBUG_KEYS, (byte)sel, (byte)FlagBit.DEBUG_IDU_BACK_WIND_TSOR_HEAT_ADJUST);
                }
            }
        }
    }
}
