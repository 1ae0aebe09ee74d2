/*
 * Shows a two-option choice for one parameter of the device group passed to the constructor, and
 * sends the chosen option to that group's master address as a debug-key byte. The current value is
 * read from the group for the parameter at _dataIndex. The two option labels come from the
 * protocol metadata's boolean display texts for that index. The chosen index is added to a fixed
 * offset before the byte frame is built.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Dialog caption, options, initial value and send step are supplied here as overrides of the
    /// CANDeCommand hooks.
    /// </summary>
    public class RefPerfusionCmd : CANDeCommand
    {
        /// <summary>
        /// Å¼֯Ê½Ñ¡Ôñ 
        /// </summary>
        protected IDeviceGroupCallback _selDevGroup;

        private readonly int _dataIndex = 8022;
        private readonly int _debugKeyOffset = 47;
        private readonly byte _dataType = (byte)DataType.DEBUG_KEYS;

        public RefPerfusionCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _selDevGroup = selDevGroup;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // Reads the group stored at construction, not the callback passed in, so the value
            // always comes from _selDevGroup at _masterAddr.
            return _selDevGroup.GetDispValue(_masterAddr, _dataIndex);
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            ParamItemMeta paraMeta = protMeta.GetParamItemMeta((ushort)this._dataIndex);
            // Picks which of the eight boolean texts applies: the low byte of the index modulo 8,
            // e.g. 8022 & 0xFF = 86, and 86 % 8 = 6.
            int field = (byte)(this._dataIndex & 0xff)%8;
            return new Dictionary<int, string>()
                { 
                    { 0, paraMeta.BoolDispContents[field][0]},
                    { 1, paraMeta.BoolDispContents[field][1]},
                };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("RefregantPerfusionMethodSel");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // Option 0 sends 47 and option 1 sends 48; the sum is cast to a byte.
            byte cmdPara = (byte)(_debugKeyOffset + sel);
            CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, (byte)_masterAddr, _dataType, cmdPara, CANFrameHelper.DebugKeysPos);
        }
    }
}
