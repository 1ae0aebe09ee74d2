/*
 * Defines a command that sets a bool flag on every indoor unit in a device-to-group map. It sends
 * one CreateBoolFrame per device to that device's IP address, with 0x6F and bit position 0x19. The
 * caption and both option labels come from CAN.DevCmdCallback.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 干运转辅助热风机启动许可/禁止
    /// </summary>
    public class IDUDryAuxiliaryHeaterCtrlCmd : CANDeCommand
    {
        #region Private Members
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 7974; //保留

        #endregion

        public IDUDryAuxiliaryHeaterCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        #region Override Methods
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return new Dictionary<int, string> { { 0, CAN.DevCmdCallback.FindResource("PermissionOn") }, { 1, CAN.DevCmdCallback.FindResource("WithoutPermissionOn") } };
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUDryAuxiliaryHeaterSetting");
        }
        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var item in _idusInfo)
            {
                // Option 0 (PermissionOn) sends false, and option 1 (WithoutPermissionOn) sends
                // true. Any non-zero key counts as true, and an empty map sends nothing.
                if (sel != 0)
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, 0x6F, true, 0x19);
                }
                else
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, 0x6F, false, 0x19);
                }
            }
        }
        #endregion
    }
}
