/*
 * Offers the values listed in the protocol metadata for parameter 8458, shown with the unit "s".
 * The chosen key is sent as a debug-key byte to a single indoor unit. A key of 0 sends nothing,
 * and the initial display value is empty.
 */
using System;
using System.Collections.Generic;

using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// IDU¼ÓÈÈ°å³¬¼ÓÈÈ±£»¤Ê±¼ä
    /// </summary>
    public class SetIDUHeatAreaProtCmd : CANDeCommand
    {
        /// <summary>
        /// Item1 gives the device address and Item2 the group callback that sends the frame.
        /// </summary>
        protected Tuple<Device, IDeviceGroupCallback> _iduInfo;

        protected readonly int _dataIndex = 8458;

        public SetIDUHeatAreaProtCmd(Tuple<Device, IDeviceGroupCallback> iduInfo, IDeCommandCallback deCmdCallback) 
            : base(deCmdCallback)
        {
            _iduInfo = iduInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return String.Empty;
        }

        public override string GetUnitTxt()
        {
            return "s";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The first value field of the metadata supplies both the keys sent and their labels.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUHeatAreaProt");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            if (sel != 0)
            {
                // Example: key 30 sends byte 30. Keys above 255 wrap when cast.
                CANDeE5CmdProcessor.CreateByteFrame(this._iduInfo.Item2, this._iduInfo.Item1.DevInfo.IpAddress, (byte)DataType.DEBUG_KEYS, (byte)sel, (byte)FlagBit.DEBUG_IDU_HEAT_AREA_PROT);
            }
        }
    }
}
