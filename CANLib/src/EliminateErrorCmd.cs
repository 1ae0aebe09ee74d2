/*
 * Defines a command with a single option that, once chosen, sends one byte frame to the selected
 * device group through CANDeE5CmdProcessor. Its CANDeCommand overrides supply the caption, the
 * option list and the handler that builds the frame.
 */
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;

namespace CANLib
{
    public class EliminateErrorCmd : CANDeCommand
    {
        #region Private Members

        protected IDeviceGroupCallback _selDevGroup;

        private readonly byte _dataType = 0x71;
        #endregion

        public EliminateErrorCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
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
            return _deCmdCallback.FindResource("EliminateErrorSetting");
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>() { { 1, _deCmdCallback.FindResource("Eliminate") } };
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // The option key is added to 0x5C, so the only option, 1, gives 0x5D.
            byte type = (byte)(0x5C + sel);
            // _masterAddr comes from the base class and is narrowed to a byte. The frame uses data
            // type 0x71 and the debug-key position.
            CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, (byte)_masterAddr, _dataType, type, CANFrameHelper.DebugKeysPos);
        }
        #endregion
    }
}
