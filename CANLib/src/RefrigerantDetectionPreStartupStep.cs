/*
 * A debug step whose Forward action sends a single byte frame with value 80 to address 8 and data
 * type 0x71. The frame goes to the group that CAN.DevCmdCallback currently returns. The class
 * defines no Back override.
 */
using InterfaceLib;

namespace CANLib
{
    public class RefrigerantDetectionPreStartupStep : DebugStep
    {
        protected byte _masterODUAddr = 8;
        protected byte _dataType = 0x71;
        public RefrigerantDetectionPreStartupStep(DebugStepUI ui, DebugStepController controller)
            : base(ui, controller)
        {
        }

        public override void Forward()
        {
            Continue();
        }

        protected void Continue()
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(),
                _masterODUAddr, _dataType, 80,
                CANFrameHelper.DebugKeysPos);
        }
    }
}
