/*
 * Offers an Off/On choice and writes it as one boolean flag to every indoor unit in the
 * dictionary, each through its own group callback. Off (0) writes false and any other selection
 * writes true. The initial display value is empty and is not read from any group.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// ÉèÖÃ¼ÓÈÈÄ£¿é½øË®¹ÜÎÂ¶ÈÐ£×¼¿ª¹Ø
    /// </summary>
    public class SetFHWaterTempAutoCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 7195;

        public SetFHWaterTempAutoCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // Returns an empty string instead of reading the current value from the group
            // callback.
            return String.Empty;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>() { { 0, CAN.DevCmdCallback.FindResource("Off") }, { 1, CAN.DevCmdCallback.FindResource("On") } };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("FHWaterTempAutoSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // One frame is built per unit, so an empty dictionary sends nothing.
            foreach (KeyValuePair<Device, IDeviceGroupCallback> item in this._idusInfo)
            {
                // Only 0 maps to false; 1, or any other value, writes true.
                if (sel == 0)
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, (byte)DataType.BOOL, false, (byte)FlagBit.DEBUG_FH_WATER_TEMP_AUTO);
                }
                else
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, (byte)DataType.BOOL, true, (byte)FlagBit.DEBUG_FH_WATER_TEMP_AUTO);
                }
            }
        }
    }
}
