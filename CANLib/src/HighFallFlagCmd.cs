/*
 * Defines a command that sets one of three flags on a single selected device group: none, ODU
 * above or ODU below. The option key is sent as a byte frame, and the labels come from
 * CAN.DevCmdCallback.
 */
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 高低位差标志设定
    /// </summary>
    public class HighFallFlagCmd : CANDeCommand
    {
        #region Private Members
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected IDeviceGroupCallback _selDevGroup;

        #endregion

        public HighFallFlagCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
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
            return new Dictionary<int, string>()
            {
                {0, CAN.DevCmdCallback.FindResource("None")},
                {1, CAN.DevCmdCallback.FindResource("ODUabove")},
                {2, CAN.DevCmdCallback.FindResource("ODUbelow")}
            };
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // Uses the same address and 0x7C as the fan and module emergency commands, but with
            // 0x58 as the last argument. Key 2 (ODUbelow) sends byte 2.
            CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANFrameHelper._can1AddrIP, 0x7C, (byte)sel, 0x58);
        }
        #endregion
    }
}
