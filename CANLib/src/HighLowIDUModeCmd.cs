/*
 * Defines a command that applies normal, high or low position mode to every indoor unit in a
 * device-to-group map. The chosen key goes out as a byte frame to each device's own IP address,
 * with 0x71 and 0x36 as the other arguments.
 */
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;

namespace CANLib
{
    public class HighLowIDUModeCmd : CANDeCommand
    {
        #region Private Members
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        #endregion

        public HighLowIDUModeCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        #region Override Methods
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>()
            {
                {1, CAN.DevCmdCallback.FindResource("Normal")},
                {2, CAN.DevCmdCallback.FindResource("HighPosition")},
                {3, CAN.DevCmdCallback.FindResource("LowPosition")},
            };
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var item in _idusInfo)
            {
                // The options start at 1, so a key of 0 sends nothing. The check repeats for each
                // device but its result never changes inside the loop, and an empty map sends no
                // frames.
                if (sel != 0)
                    CANDeE5CmdProcessor.CreateByteFrame(item.Value, item.Key.DevInfo.IpAddress, 0x71, (byte)sel, 0x36);
            }
        }
        #endregion
    }
}
