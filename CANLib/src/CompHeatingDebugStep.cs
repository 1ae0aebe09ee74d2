/*
 * A debug step whose buttons send E5 byte frames to the current device group, using master address
 * 8 and data type 0x71. When Transmit is called, it shows the success image. In cold mode it
 * reveals the back button, which sends 0x60 and only then enables forward; otherwise forward is
 * enabled at once. Forward sends 0x2c.
 */
using System.Windows;
using InterfaceLib;

namespace CANLib
{
    public class CompHeatingDebugStep:DebugStep
    {
        #region 构造函数
        public CompHeatingDebugStep(DebugStepUI ui, DebugStepController controller)
            : base(ui, controller)
        {
            BackBtnContent = CAN.DevCmdCallback.FindResource("ConfirmValveOpen");
        }

        #endregion

        #region 成员
        protected byte _masterODUAddr = 8;
        protected byte _dataType = 0x71;
        #endregion
        #region 属性

        #endregion
        #region "虚函数重写"
        public override void Back()
        {
            ConfirmationValve();
        }
        public override void Forward()
        {
            Confirmation();
        }


        /// <summary>
        /// The status argument is not consulted; every call shows success.
        /// </summary>
        public override void Transmit(DebugStepStatus dstepSta)
        {
            _ui.image.Source = _successImage;
            if (DebugPageContents._iscold)
            {
                IsBackVisible = Visibility.Visible;
                CanBack = true;
            }
            else
            {
                CanForword = true;
            }
        }
        #endregion

        #region 其他
       

        /// <summary>
        /// In cold mode Transmit leaves forward disabled, so this valve confirmation is what
        /// enables it.
        /// </summary>
        protected void ConfirmationValve()
        {
            CANDeE5CmdProcessor.CreateByteFrame( CAN.DevCmdCallback.GetDeviceGroupCallback(), _masterODUAddr, _dataType, 0x60 , CANFrameHelper.DebugKeysPos);
           
            CanForword = true;
        }

        protected void Confirmation()
        {
            CANDeE5CmdProcessor.CreateByteFrame(CAN.DevCmdCallback.GetDeviceGroupCallback(), _masterODUAddr, _dataType, 0x2c, CANFrameHelper.DebugKeysPos);
        }

        #endregion

    }
}
