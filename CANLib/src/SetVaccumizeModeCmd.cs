/*
 * Enters or leaves a vacuum mode on one device group. It derives the current state from a
 * parameter value and overrides OnSettingHandler itself instead of OnSettingHandlerInternal. Based
 * on the dialog's selection, it sends one of two byte codes to the master address with data type
 * 0x71 at CANFrameHelper.DebugKeysPos.
 */
using System.Collections.Generic;
using InterfaceLib;
using System.Windows.Controls;
using System.Windows;

namespace CANLib
{
    /// <summary>
    /// 进度抽真空模式设置
    /// </summary>
    public class SetVaccumizeModeCmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected IDeviceGroupCallback _selDevGroup;

        protected readonly int _dataIndex = 8531;

        protected readonly byte _dataType = 0x71;

        public SetVaccumizeModeCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _selDevGroup = selDevGroup;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            string newValText;

            // The parameter key is 0x80000 plus 8531, which is 532819. A value of exactly 4 shows
            // "Enter", and any other value shows "Exit".
            if ((int)_selDevGroup.GetParamDValue(0x80000 + _dataIndex) == 4)
                newValText = CAN.DevCmdCallback.FindResource("Enter");
            else
                newValText = CAN.DevCmdCallback.FindResource("Exit");

            return newValText;
        }

        /// <summary>
        /// Bypasses OnSettingHandlerInternal and reads the selection straight from the base class's
        /// _queryAndSettingDlg, sending to _masterAddr rather than to a device list.
        /// </summary>
        protected override void OnSettingHandler(object sender, RoutedEventArgs e)
        {
            // With no dialog open, nothing is sent.
            if (_queryAndSettingDlg != null)
            {
                // Selection 0 is the "Enter" option from GetOptions, and it sends 0x0B.
                if (_queryAndSettingDlg.GetSelectedValue() == 0)
                {
                    CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, (byte)_masterAddr, _dataType, 0x0B, CANFrameHelper.DebugKeysPos);
                }
                else
                {
                    // Every other selection, meaning "Exit" (key 1), sends 0x36 in the same frame
                    // slot.
                    CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, (byte)_masterAddr, _dataType, 0x36, CANFrameHelper.DebugKeysPos);
                }
            }
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Key 0 must stay paired with "Enter" and key 1 with "Exit", because OnSettingHandler
            // chooses the byte code by testing the selection for 0.
            return new Dictionary<int, string> { { 0, CAN.DevCmdCallback.FindResource("Enter") }, 
                 { 1, CAN.DevCmdCallback.FindResource("Exit") }};
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("VaccumizeSetting");
        }
    }
}
