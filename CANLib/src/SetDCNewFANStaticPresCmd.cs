/*
 * Offers thirteen numbered pressure levels and sends the chosen level as a debug-key byte to every
 * indoor unit in the dictionary. Each frame goes through that unit's own group callback and
 * address. The option keys are the raw values sent. No option has key 0, and a selection of 0
 * sends nothing.
 */
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// ÉèÖÃ¶à¹Ì¶¨Ñ¹Á¦¹Ì¶¨Ñ¹Á¦Öµ
    /// </summary>
    public class SetDCNewFANStaticPresCmd : CANDeCommand
    {
        /// <summary>
        /// Each Device key carries the address, and its value is the group callback that sends the
        /// frame for it.
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 8464;

        public SetDCNewFANStaticPresCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Keys 1 to 13 are sent unchanged as the frame byte, and each label is looked up from
            // resources on every call.
            return new Dictionary<int, string>() 
                { 
                    { 1, CAN.DevCmdCallback.FindResource("StaticPres1") },
                    { 2, CAN.DevCmdCallback.FindResource("StaticPres2") },
                    { 3, CAN.DevCmdCallback.FindResource("StaticPres3") },
                    { 4, CAN.DevCmdCallback.FindResource("StaticPres4") },
                    { 5, CAN.DevCmdCallback.FindResource("StaticPres5") },
                    { 6, CAN.DevCmdCallback.FindResource("StaticPres6") },
                    { 7, CAN.DevCmdCallback.FindResource("StaticPres7") },
                    { 8, CAN.DevCmdCallback.FindResource("StaticPres8") },
                    { 9, CAN.DevCmdCallback.FindResource("StaticPres9") },
                    { 10, CAN.DevCmdCallback.FindResource("StaticPres10") },
                    { 11, CAN.DevCmdCallback.FindResource("StaticPres11") },
                    { 12, CAN.DevCmdCallback.FindResource("StaticPres12") },
                    { 13, CAN.DevCmdCallback.FindResource("StaticPres13") },
                };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANStaticPressure");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (KeyValuePair<Device, IDeviceGroupCallback> item in this._idusInfo)
            {
                // The check runs inside the loop, so sel 0 skips every unit and an empty
                // dictionary sends nothing.
                if (sel != 0)
                {
                    // Example: choosing level 5 sends byte 5 to each unit.
                    CANDeE5CmdProcessor.CreateByteFrame(item.Value, item.Key.DevInfo.IpAddress, (byte)DataType.DEBUG_KEYS, (byte)sel, (byte)FlagBit.DC_FAHREN);
                }
            }
        }
    }
}
