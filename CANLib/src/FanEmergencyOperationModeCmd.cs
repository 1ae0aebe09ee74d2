/*
 * Defines a command that picks cancel, fan 1 or fan 2 and sends that choice as a byte frame to one
 * selected device group. The option labels come from CAN.DevCmdCallback, not from the callback
 * passed to the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;

namespace CANLib
{
    public class FanEmergencyOperationModeCmd : CANDeCommand
    {
        #region Private Members
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected IDeviceGroupCallback _selDevGroup;

        #endregion

        public FanEmergencyOperationModeCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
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
                {0, CAN.DevCmdCallback.FindResource("Cancle")},
                {1, CAN.DevCmdCallback.FindResource("Fan1")},
                {2, CAN.DevCmdCallback.FindResource("Fan2")}
            };
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // The option key is sent unchanged as the byte value, so Fan2 sends 2. The address is
            // CANFrameHelper._can1AddrIP, with 0x7C and 0x50 as the other frame arguments.
            CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANFrameHelper._can1AddrIP, 0x7C, (byte)sel, 0x50);
        }
        #endregion
    }
}
