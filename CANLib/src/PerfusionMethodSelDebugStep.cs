/*
 * A two-way debug step in which Back sends frame value 48 and Forward sends 47 to address 8 with
 * data type 0x71. Each is followed 10 ms later by value 44 from Confirmation. All frames go to the
 * group that CAN.DevCmdCallback currently returns. Transmit shows the success image and re-enables
 * each navigation button that is visible.
 */
using InterfaceLib;

namespace CANLib
{
    public class PerfusionMethodSelDebugStep : DebugStep
    {
        protected byte _masterODUAddr = 8;
        protected byte _dataType = 0x71;
        public PerfusionMethodSelDebugStep(DebugStepUI ui, DebugStepController controller)
            : base(ui, controller)
        {
            // The button captions match the actions: Next, labelled ManManipulated, runs
            // ManulPerfusion, and Back, labelled Auto, runs AutoPerfusion.
            NextBtnContent = CAN.DevCmdCallback.FindResource("ManManipulated");
            BackBtnContent = CAN.DevCmdCallback.FindResource("Auto");
        }

        public override void Back()
        {
            AutoPerfusion();
            // Blocks the calling thread for 10 ms so that the choice frame and the confirmation
            // frame are not sent back to back.
            System.Threading.Thread.Sleep(10);
            Confirmation();
        }

        public override void Forward()
        {
            ManulPerfusion();
            System.Threading.Thread.Sleep(10);
            Confirmation();
        }

        public override void Transmit(DebugStepStatus dstepSta)
        {
            _ui.image.Source = _successImage;
            if (IsBackVisible == System.Windows.Visibility.Visible)//确保两个命令都得到执行
            {
                CanBack = true;
            }
            if (IsForwordVisible == System.Windows.Visibility.Visible)
            {
                CanForword = true;
            }
        }

        protected void Confirmation()
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(),
                _masterODUAddr, _dataType, 44,
                CANFrameHelper.DebugKeysPos);
        }

        protected void AutoPerfusion()
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(),
                _masterODUAddr, _dataType, 48,
                CANFrameHelper.DebugKeysPos);
        }

        protected void ManulPerfusion()
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(),
                _masterODUAddr, _dataType, 47,
                CANFrameHelper.DebugKeysPos);
        }
    }
}
