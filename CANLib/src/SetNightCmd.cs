/*
 * Switches night mode off or on for every indoor unit in _idusInfo. An Off/On drop-down supplies
 * the choice. OnSettingHandlerInternal maps selection 0 to false and any other value to true. Each
 * unit gets a boolean frame with the codes 0x71 and 0x18. No option table is kept, so the key is
 * the only thing that reaches the frame.
 */
using System.Collections.Generic;
using InterfaceLib;
using System.Windows;
using System.Windows.Controls.Ribbon;

namespace CANLib
{
    /// <summary>
    /// 夜间模式开关控制命令封装
    /// </summary>
    public class SetNightCmd : CANDeCommand
    {
        #region 属性
        // 具有字段值的IDU的设备信息
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        #endregion
        #region 方法

        #region 构造函数
        /// <summary>
        /// The map is stored by reference, and the devices it holds at setting time each receive a
        /// frame.
        /// </summary>
        public SetNightCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, 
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
            // No previous value is shown.
            return "";
        }

        /// <summary>
        /// 获取对应的下拉框的选项设置
        /// </summary>
        /// <param name="protMeta">协议元数据</param>
        /// <returns>重载实现，给出某个文件作为下拉框的选项列表资源</returns>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Key 0 is Off and key 1 is On, matching the false and true flags. Texts come from
            // localized resources.
            return new Dictionary<int, string>
            {
                {0, CAN.DevCmdCallback.FindResource("Off") as string},
                {1, CAN.DevCmdCallback.FindResource("On") as string},
            };
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("NightSetting") as string;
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
            // Each device is addressed with its own callback and address. An empty map sends
            // nothing.
            foreach (var item in _idusInfo)
            {
                // 0 switches night mode off, and every other sel value switches it on.
                if (sel == 0)
                {
                    // 关
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, 0x71, false, 0x18);
                }
                else
                {
                    // 开
                    CANDeE5CmdProcessor.CreateBoolFrame(item.Value, item.Key.DevInfo.IpAddress, 0x71, true, 0x18);
                }
            }
        }
        #endregion

        #endregion
    }
}
