/*
 * Sets the floor-heating capacity level on one indoor unit, held as a device/callback pair. The
 * levels come from the protocol metadata for data index 0x7124. The chosen key is sent as one
 * byte, and a selection of 0 sends nothing.
 */
using System;
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 地暖能力等级调整命令封装
    /// </summary>
    public class SetFloorHeatingCapacityCmd : CANDeCommand
    {
        #region 属性
        /// <summary>
        /// Item1 gives the address and Item2 the callback that builds the frame.
        /// </summary>
        protected Tuple<Device, IDeviceGroupCallback> _iduInfo;
        // 命令对应的数据索引，用实际值表示
        protected readonly int _dataIndex = 0x7124;
        #endregion
        #region 方法

        #region 构造函数
        /// <summary>
        /// Only this single unit is targeted.
        /// </summary>
        public SetFloorHeatingCapacityCmd(Tuple<Device, IDeviceGroupCallback> iduInfo, 
            IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _iduInfo = iduInfo;
        }
        #endregion

        #region 命令设置表头的信息获取
        /// <summary>
        /// The first value-field table of the protocol item provides the choices. Its keys are the
        /// bytes that get sent.
        /// </summary>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("FloorHeatingCapacity") as string;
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
            // Selection 0 is skipped and any other key is sent.
            if ((0 != sel))
            {
                // The 0x71 and 36 equal the high and low bytes of _dataIndex (0x7124). The cast to
                // byte keeps only the low 8 bits of sel.
                CANDeE5CmdProcessor.CreateByteFrame(_iduInfo.Item2, _iduInfo.Item1.DevInfo.IpAddress, 0x71, (byte)sel, 36);
            }
        }
        #endregion

        #endregion
    }
}
