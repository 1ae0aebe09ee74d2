/*
 * Defines a Celsius/Fahrenheit unit command for a list of device groups. The list is stored in the
 * base DeviceGroups property, and the choice is sent through CANDe48CmdProcessor.CreateShortFrame
 * rather than per-device E5 frames.
 */
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;

namespace CANLib
{
    public class IDUUnitSwitchCmd : CANDeCommand
    {
        #region constructor
        public IDUUnitSwitchCmd(List<IDeviceGroupCallback> iDevGroupCallbacks, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            DeviceGroups = iDevGroupCallbacks;
        }
        #endregion

        #region Override Methods
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override string GetDlgCaption()
        {
            return _deCmdCallback.FindResource("IDUTempUnitSetting");
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string>() { { 0, _deCmdCallback.FindResource("Celsius") }, { 1, _deCmdCallback.FindResource("Fahrenheit") } };
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // Celsius (0) sends 0, and every other key, including Fahrenheit (1), sends 1. Both
            // calls pass 2 as the second argument.
            if (sel == 0)
                CANDe48CmdProcessor.CreateShortFrame(DeviceGroups, 2, 0);
            else
                CANDe48CmdProcessor.CreateShortFrame(DeviceGroups, 2, 1);
        }
        #endregion
    }
}
