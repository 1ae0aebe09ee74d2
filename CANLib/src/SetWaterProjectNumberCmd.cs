/*
 * Sets a water project number between 1 and 255 on one indoor unit, held as a device/callback
 * pair. The dialog starts from the unit's current display value for data index 0x1011. The options
 * map each key to its own number. So the selected key is sent unchanged as a 16-bit value in a
 * word frame with 0x72 and 0.
 */
using System;
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 水项目编号设置
    /// </summary>
    public class SetWaterProjectNumberCmd : CANDeCommand
    {
        #region 属性
        /// <summary>
        /// Item1 provides the address and Item2 the callback used for both reading the current
        /// value and building the frame.
        /// </summary>
        protected Tuple<Device, IDeviceGroupCallback> _iduInfo;
        // 命令对应的数据索引，用实际值表示
        protected readonly int _dataIndex = 0x1011;
        #endregion
        #region 方法

        #region 构造函数
        /// <summary>
        /// Only this single unit is read and written.
        /// </summary>
        public SetWaterProjectNumberCmd(Tuple<Device, IDeviceGroupCallback> iduInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _iduInfo = iduInfo;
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
            // Ignores the argument and asks the stored callback for the current display value of
            // _dataIndex at this unit's address, with the address cast to int.
            return _iduInfo.Item2.GetDispValue((int)_iduInfo.Item1.DevInfo.IpAddress, _dataIndex);
        }

        /// <summary>
        /// 获取对应的下拉框的选项设置
        /// </summary>
        /// <param name="protMeta">协议元数据</param>
        /// <returns>重载实现，给出各个值</returns>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Keys run from 1 to 255 with no 0 entry. Each key shows its own number, e.g. key 12
            // shows "12".
            Dictionary<int, string> c = new Dictionary<int,string>();
            // (数值1...255)
            for (int i = 1; i<256; i++)
            {
                c.Add(i, i.ToString());
            }
            return c;
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("WaterProjectNumberSetting") as string;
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
            // Because the key is the number itself, sel is sent directly, e.g. selecting "12"
            // sends 12.
            CANDeE5CmdProcessor.CreateWordFrame(_iduInfo.Item2, _iduInfo.Item1.DevInfo.IpAddress, 0x72, (ushort)sel, 0);
        }
        #endregion

        #endregion
    }
}
