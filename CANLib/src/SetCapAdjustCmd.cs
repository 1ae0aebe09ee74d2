/*
 * Sets a water-tank capacity level on one indoor unit, held as a device/callback pair. The options
 * come from the protocol metadata for data index 0x711C. The chosen key is sent as a single byte
 * in a byte frame, unless it is 0, in which case no frame is sent.
 */
using System;
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 容量调整命令封装
    /// </summary>
    public class SetCapAdjustCmd : CANDeCommand
    {
        #region 属性
        /// <summary>
        /// Item1 supplies the device address and Item2 the callback used to build the frame.
        /// </summary>
        protected Tuple<Device, IDeviceGroupCallback> _iduInfo;
        /// <summary>
        /// Shows no previous value, and the argument is not used.
        /// </summary>
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }
        // 命令对应的数据索引，用实际值表示
        protected readonly int _dataIndex = 0x711C;
        #endregion
        #region 方法

        #region 构造函数
        /// <summary>
        /// Only this one pair receives the frame, unlike the commands that take a device map.
        /// </summary>
        public SetCapAdjustCmd(Tuple<Device, IDeviceGroupCallback> iduInfo, 
            IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _iduInfo = iduInfo;
        }
        #endregion

        #region 命令设置表头的信息获取
        /// <summary>
        /// 获取对应的下拉框的选项设置
        /// </summary>
        /// <param name="protMeta"></param>
        /// <returns></returns>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The first value-field table of the protocol item supplies the drop-down. Its keys
            // are the bytes later sent.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("WaterTankCapabilitySetting") as string;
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
            // A selection of 0 sends nothing. Any other key, including -1, goes on to the frame.
            if (0 != sel)
            {
                // The 0x71 and 28 equal the high and low bytes of _dataIndex (0x711C). sel is cast
                // to byte, so only its low 8 bits are sent.
                CANDeE5CmdProcessor.CreateByteFrame(_iduInfo.Item2, _iduInfo.Item1.DevInfo.IpAddress, 0x71, (byte)sel, 28);
            }
        }
        #endregion

        #endregion
    }
}
