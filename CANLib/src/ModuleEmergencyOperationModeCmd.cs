/*
 * Defines a command that picks cancel or one of modules 1 to 4 for a single selected device group.
 * The choice is sent as a byte frame through CANDeE5CmdProcessor, and the option labels come from
 * CAN.DevCmdCallback.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace CANLib
{
    public class ModuleEmergencyOperationModeCmd : CANDeCommand
    {
        #region Private Members
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected IDeviceGroupCallback _selDevGroup;

        #endregion

        public ModuleEmergencyOperationModeCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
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
                {1, CAN.DevCmdCallback.FindResource("Module1")},
                {2, CAN.DevCmdCallback.FindResource("Module2")},
                {3, CAN.DevCmdCallback.FindResource("Module3")},
                {4, CAN.DevCmdCallback.FindResource("Module4")}
            };
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // The key goes out unchanged, so Module3 sends byte 3. The address is
            // CANFrameHelper._can1AddrIP with 0x7C, and the last argument 0x52 differs from the
            // 0x50 used by the fan emergency command.
            CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANFrameHelper._can1AddrIP, 0x7C, (byte)sel, 0x52);
        }
        #endregion
    }
}
