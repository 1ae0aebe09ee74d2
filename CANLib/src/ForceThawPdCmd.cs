/*
 * A CANDeCommand for a forced-thaw setting on the device group given at construction. The
 * displayed value comes from one parameter of that group, the dialog offers a single option, and
 * confirming sends a fixed byte frame to the same group. GetInitDispValue ignores its group
 * argument and reads _selDevGroup instead.
 */
using System.Collections.Generic;
using static CANLib.CAN;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    ///    PD强化化霜设定命令
    /// </summary>
    public class ForceThawPdCmd : CANDeCommand
    {
        protected IDeviceGroupCallback _selDevGroup = null;

        //信息下标
        protected readonly int _dataIndex = 8531;

        public ForceThawPdCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback):base(deCmdCallback)
        {
            _selDevGroup = selDevGroup;
        }
    
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // The parameter key is _dataIndex plus 524288, which is 532819; a value of 9 shows the
            // Enter text, and any other value shows No.
            if ((int)_selDevGroup.GetParamDValue(524288 + _dataIndex) == 9)//0x09即为Enter
            {
                return _deCmdCallback.FindResource("Enter");
            }
            
            return _deCmdCallback.FindResource("No");

        }
        /// <summary>
        /// 初始化协议元数据
        /// </summary>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The only option has key 0, which passes the != -1 check in OnSettingHandler.
            return new Dictionary<int, string>{{0,_deCmdCallback.FindResource("Enter")}};
        }

        protected override string GetDlgCaption()
        {
            return _deCmdCallback.FindResource("ForcedThawSetting");
        }

        protected override void OnSettingHandler(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_queryAndSettingDlg != null)
            {
                // A selection of -1 sends nothing. Any other selection sends the same frame, since
                // none of its arguments depend on the choice.
                if (_queryAndSettingDlg.GetSelectedValue() != -1)
                {
                    CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, 8, 0x71, 0x38, CANFrameHelper.DebugKeysPos);
                }
            }
        }
    }
}
