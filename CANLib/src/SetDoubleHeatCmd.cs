/*
 * Offers a No/Yes choice and writes it as one boolean flag to every indoor unit in the dictionary,
 * each through its own group callback. No writes false and any other selection writes true.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
	/// <summary>
    /// ·çÅ£Àä½¹ÖÐ¹ýÈÈ2´ÎÇÐ»»
	/// </summary>
    internal class SetDoubleHeatCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        public SetDoubleHeatCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>() { { 0, CAN.DevCmdCallback.FindResource("No") }, { 1, CAN.DevCmdCallback.FindResource("Yes") } };
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // One frame is built per unit, so an empty dictionary sends nothing.
            foreach (KeyValuePair<Device, IDeviceGroupCallback> item in this._idusInfo)
            {
                // Only 0 maps to false; every other value sets the flag.
                if (sel == 0)
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, (byte)DataType.BOOL, false, (byte)FlagBit.SET_WATCHFIRE_DOUBLE_HEAT);
                }
                else
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, (byte)DataType.BOOL, true, (byte)FlagBit.SET_WATCHFIRE_DOUBLE_HEAT);
                }
            }
        }
    }
}
