/*
 * Asks for confirmation in a warning dialog, then sends one debug-key byte to a single outdoor
 * unit to reset one statistics item. The byte is the item index plus a base of 81. An index of -1
 * means no item, and then nothing is sent even after confirmation.
 */
using System;

using InterfaceLib;

namespace CANLib
{
    public class ResetODUModuleStatInfoCmd : DeCommandBase
    {
        protected Tuple<Device, IDeviceGroupCallback> _oduInfo;
        protected int _statItemIndex = -1;

        protected byte _cmdBeginPos = 81;

        /// <summary>
        /// The Tuple pairs the target device, whose IpAddress is used as the address, with the
        /// group callback that sends the frame.
        /// </summary>
        public ResetODUModuleStatInfoCmd(Tuple<Device, IDeviceGroupCallback> oduInfo, IDeCommandCallback deCmdCallback, int statItemIndex)
            : base(deCmdCallback)
        {
            _oduInfo = oduInfo;
            _statItemIndex = statItemIndex;
        }

        #region ExecutedRoutedEventHandler
        public override void ExecuteEx()
        {
            string titleTxt = CAN.DevCmdCallback.FindResource("Warning");
            string subTitleTxt = CAN.DevCmdCallback.FindResource("ResetComfirmation");

            CANInfoWindow dlg = new CANInfoWindow(titleTxt, subTitleTxt, false, false);

            dlg.Owner = Owner;
            dlg.ShowInTaskbar = false;

            // ShowDialog returns a nullable bool. Only true proceeds; false or null sends nothing.
            bool? result = dlg.ShowDialog();
            if (result == true && this._statItemIndex != -1)
            {
                // Example: item index 2 gives 2 + 81 = 83. Indexes above 174 wrap when cast to a
                // byte.
                byte subCmd = (byte)(_statItemIndex + _cmdBeginPos);
                CANDeE5CmdProcessor.CreateByteFrame(this._oduInfo.Item2, this._oduInfo.Item1.DevInfo.IpAddress, (byte)DataType.DEBUG_KEYS, subCmd, CANFrameHelper.DebugKeysPos);
            }
        }
        #endregion  // ExecutedRoutedEventHandler
    }
}
