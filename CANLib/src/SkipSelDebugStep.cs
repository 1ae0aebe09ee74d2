/*
 * A debug step whose Next button shows the "Skip" resource text. Forward sends one byte frame
 * through CANDeE5CmdProcessor.CreateByteFrame, built from the two byte fields, the value 46 and
 * CANFrameHelper.DebugKeysPos.
 */
using InterfaceLib;

namespace CANLib
{
    public class SkipSelDebugStep : DebugStep
    {
        protected byte _masterODUAddr = 8;
        protected byte _dataType = 113;

        public SkipSelDebugStep(DebugStepUI ui, DebugStepController controller) : base(ui, controller)
        {
            this.NextBtnContent = CAN.DevCmdCallback.FindResource("Skip");
        }

        public override void Forward()
        {
            // Forward does not call the base implementation; it only sends the frame.
            SkipMethod(); 
        }

        protected void SkipMethod()
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(), _masterODUAddr, _dataType, 46, CANFrameHelper.DebugKeysPos);
        }
    }
}
