/*
 * Edits the project number of a single device held as a device-and-callback pair. It shows the
 * current value read through the callback, offers 1 to 255, and sends the choice as a word frame
 * with arguments 126 and 0.
 */
using System;
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 新版新风项目编号设置
    /// </summary>
    public class SetNewFANProjectNOCmd : CANDeCommand
    {
        /// <summary>
        /// 待选择设备集
        /// </summary>
        protected Tuple<Device, IDeviceGroupCallback> _iduInfo;

        protected readonly int _dataIndex = 4112;

        public SetNewFANProjectNOCmd(Tuple<Device, IDeviceGroupCallback> iduInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _iduInfo = iduInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // Reads the current display value for data index 4112 at this device's address. Unlike
            // most commands in this group, the dialog opens showing the present setting.
            return _iduInfo.Item2.GetDispValue((int)_iduInfo.Item1.DevInfo.IpAddress, _dataIndex);
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            Dictionary<int, string> dict = new Dictionary<int, string>();
            // Starting at 1 keeps 0 out of the choices, so 255 options are offered.
            for (int i = 1; i < 256; i++)
            {
                dict.Add(i, i.ToString());
            }
            return dict;
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NewFANProjectNOSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // A 16-bit word frame is sent even though the options never exceed 255, and only to
            // the one device in the tuple.
            CANDeE5CmdProcessor.CreateWordFrame(_iduInfo.Item2, _iduInfo.Item1.DevInfo.IpAddress, 126, (UInt16)sel, 0);
        }
    }
}
