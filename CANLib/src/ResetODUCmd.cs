/*
 * A command for resetting the ODU board that supplies only its dialog text. The caption comes from
 * the ODUBoardReset resource and the initial display from the Default resource. It offers no
 * option list, because GetOptions returns null.
 */
using System.Collections.Generic;
using InterfaceLib;
using System.Windows;

namespace CANLib
{
    /// <summary>
    /// 复位ODU板。执行后，ODU板将进行复位操作。
    /// </summary>
    public class ResetODUCmd : CANDeCommand
    {
        public ResetODUCmd(IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
        }

        #region protected method
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return CAN.DevCmdCallback.FindResource("Default");
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("ODUBoardReset");
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return null;
        }
        #endregion
    }
}
