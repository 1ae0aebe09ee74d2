/*
 * Offers a two-choice setting for a single indoor unit and writes the result as one boolean flag
 * through that unit's group callback. Option 0 writes false and any other selection writes true.
 * The option labels come from resources, not from protocol metadata.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// ÉèÖÃ¹ýÂËÍøÇå½àÌáÐÑÈ¡Ïû
    /// </summary>
    public class SetCancelFilterDirtyAlarmCmd : CANDeCommand
    {
        /// <summary>
        /// Item1 supplies the device address and Item2 the group callback used to send the frame.
        /// </summary>
        protected Tuple<Device, IDeviceGroupCallback> _iduInfo;
        protected readonly int _dataIndex = 28433;

        public SetCancelFilterDirtyAlarmCmd(Tuple<Device, IDeviceGroupCallback> iduInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _iduInfo = iduInfo;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>() 
                { 
                    { 0, CAN.DevCmdCallback.FindResource("Invalid") },
                    { 1, CAN.DevCmdCallback.FindResource("CleanOrder")},
                };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANCancelFilterNetCleanTip");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // Only 0 maps to false; 1, or any other value passed in, writes true.
            if (sel == 0)
            {
                CANDeE5CmdProcessor.CreateBoolFrame(this._iduInfo.Item2, this._iduInfo.Item1.DevInfo.IpAddress, (byte)DataType.BOOL, false, (byte)FlagBit.SET_CANCEL_FILTERING_NETWORK_CLEANING);
            }
            else
            {
                CANDeE5CmdProcessor.CreateBoolFrame(this._iduInfo.Item2, this._iduInfo.Item1.DevInfo.IpAddress, (byte)DataType.BOOL, true, (byte)FlagBit.SET_CANCEL_FILTERING_NETWORK_CLEANING);
            }
        }
    }
}
