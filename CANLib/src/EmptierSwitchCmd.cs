/*
 * Defines an off/on command for one selected device group. The chosen option becomes a type byte
 * sent by CANDeE5CmdProcessor.CreateByteFrame with data type 0x71 and the debug-key position, and
 * the labels come from the callback's resource lookup.
 */
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;

namespace CANLib
{
    class EmptierSwitchCmd : CANDeCommand
    {
        #region Private Members

        protected IDeviceGroupCallback _selDevGroup;

        private readonly byte _dataType = 0x71;
        #endregion

        public EmptierSwitchCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _selDevGroup = selDevGroup;
        }

        #region Override Methods
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override string GetDlgCaption()
        {
            return _deCmdCallback.FindResource("EmptierSwitch");
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>() { 
                { 0, _deCmdCallback.FindResource("Off") },
                { 1, _deCmdCallback.FindResource("On") } };
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // Worked values: On (1) gives 0x5D + 1 = 0x5E, and Off (0) gives 0x5F + 0 = 0x5F. Any
            // key other than 1 also takes the second branch.
            byte type = sel == 1 ? (byte)(0x5D + sel) : (byte)(0x5F + sel);
            CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, (byte)_masterAddr, _dataType, type, CANFrameHelper.DebugKeysPos);
        }
        #endregion
    }
}
