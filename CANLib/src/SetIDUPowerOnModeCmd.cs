/*
 * Chooses how indoor units behave at power-on, either waiting or recovering, for every unit in
 * _idusInfo. A two-entry drop-down supplies the choice. OnSettingHandlerInternal turns selection 0
 * into a false flag and anything else into true. Each unit gets a boolean frame built with 0x6F
 * and 5. The option texts are not read back, so only whether the key is 0 matters.
 */
using System.Collections.Generic;
using InterfaceLib;
using System.Windows;
using System.Windows.Controls.Ribbon;

namespace CANLib
{
    /// <summary>
    /// idu上电模式设置命令封装
    /// </summary>
    public class SetIDUPowerOnModeCmd : CANDeCommand
    {
        #region 属性
        // 具有字段值的IDU的设备信息
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        // 命令对应的数据索引(长度与协议相关)，用实际值表示
        protected readonly int _dataIndex = 0x1F18;
        #endregion
        #region 方法

        #region 构造函数
        /// <summary>
        /// The map is kept by reference, so the devices present when the setting is applied receive
        /// frames.
        /// </summary>
        public SetIDUPowerOnModeCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, 
            IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }
        #endregion

        #region 命令设置表头的信息获取

        /// <summary>
        /// 获取初始显示的当前值
        /// （此处给出设置之前的设置值）
        /// </summary>
        /// <returns>子类中给出所对应的参数值</returns>
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // The dialog shows no value from before the change.
            return "";
        }

        /// <summary>
        /// 获取对应的下拉框的选项设置
        /// </summary>
        /// <param name="protMeta">协议元数据</param>
        /// <returns>重载实现，给出某个文件作为下拉框的选项列表资源</returns>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Key 0 is WaitingOn and key 1 is Recover. These line up with the false and true flags
            // sent later.
            return new Dictionary<int, string>
            {
                {0, CAN.DevCmdCallback.FindResource("WaitingOn") as string},
                {1, CAN.DevCmdCallback.FindResource("Recover") as string},
            };
        }
        protected override string GetDlgCaption()
        {
            // The dialog title resource is IDUPowerOffMemory, which differs from the class name.
            return CAN.DevCmdCallback.FindResource("IDUPowerOffMemory") as string;
        }
        #endregion

        #region 设置命令消息的生成和处理方法

        /// <summary>
        /// 命令设置方法的响应处理过程，仅负责命令功能解释和拆分
        /// 当sel == -1 时表示取消当前的设置
        /// 否则表示设置对应的值
        /// </summary>
        /// <param name="sel">对话框下拉列表中的选择值</param>
        protected override void OnSettingHandlerInternal(int sel)
        {
            // Every device is reached through its own callback and IP address. An empty map sends
            // no frames.
            foreach (var item in _idusInfo)
            {
                if (sel == 0)
                {
                    // Selection 0 (WaitingOn) is sent as false.
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, 0x6F, false, 5);
                }
                else
                {
                    // Every other selection, Recover included, is sent as true.
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, 0x6F, true, 5);
                }
            }
        }
        #endregion

        #endregion
    }
}
