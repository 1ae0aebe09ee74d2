/*
 * Defines a command that offers corrections from -5 to 5 for one selected device group. The chosen
 * one is sent as a byte frame with address 8, 0x7A and 0x58.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 热交换器人工修正
    /// </summary>
    public class HeatManualCKLHCmd : CANDeCommand
    {
        #region Private Members
        protected IDeviceGroupCallback _selDevGroup;
        #endregion

        public HeatManualCKLHCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _selDevGroup = selDevGroup;
        }

        #region Override Methods
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            // Keys are offset by 100 so they stay non-negative: -5 becomes key 95, 0 becomes 100
            // and 5 becomes 105, while the label shows the signed value.
            for (int i = -5; i <= 5; i++)
            {
                dic.Add(i + 100, i.ToString());
            }
            return dic;
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // A negative selection sends nothing. Otherwise the offset key itself is the byte
            // sent, so label -2 sends 98.
            if(sel >= 0)
                CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, 8, 0x7A, (byte)sel, 0x58);
        }
        #endregion
    }
}
