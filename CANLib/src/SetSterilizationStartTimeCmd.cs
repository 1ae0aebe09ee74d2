/*
 * Sets the start time of the sterilization cycle as an hour and a minute, chosen from two
 * drop-downs. The time is sent to every indoor unit in _idusInfo as two word frames. GetOptions1
 * and GetOptions2 have to run before the setting is applied. They store the item metas that let
 * GetUnitTxt1 and GetUnitTxt2 return "h" and "m", and they fill _options1 with 0 to 23 and
 * _options2 with 0 to 59. OnSettingHandlerInternal reads both tables back. In each table the key
 * equals the displayed number.
 */
using System;
using System.Collections.Generic;
using InterfaceLib;
using System.Windows;
using System.Windows.Controls.Ribbon;

namespace CANLib
{
    /// <summary>
    /// 杀菌循环杀菌启动时间设置命令封装
    /// </summary>
    public class SetSterilizationStartTimeCmd : CANDecommand2
    {
        #region 属性
        // 具有字段值的IDU的设备信息
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        // 命令对应的数据索引(长度与协议相关)，用实际值表示
        protected readonly int _dataIndex1 = 0x711A;
        // 命令对应的数据索引(长度与协议相关)，用实际值表示
        protected readonly int _dataIndex2 = 0x711B;
        // 参数项目参数对象(实时刷新)，实现只读参数
        protected ParamItemMeta _paramItemMeta1;
        // 参数项目参数对象(实时刷新)，实现只读参数
        protected ParamItemMeta _paramItemMeta2;
        // 参数实际显示和实际值的映射
        protected Dictionary<int, string> _options1;
        // 参数实际显示和实际值的映射
        protected Dictionary<int, string> _options2;
        #endregion
        #region 方法

        #region 构造函数
        /// <summary>
        /// The base class here takes two selections, and the map is stored by reference for use
        /// when both are applied.
        /// </summary>
        public SetSterilizationStartTimeCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, 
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
            // No previous time is shown.
            return String.Empty;
        }
        /// <summary>
        /// 获取取得单位文本
        /// </summary>
        /// <returns></returns>
        public override string GetUnitTxt1()
        {
            // Returns "h" only once GetOptions1 has stored the hour meta, and an empty string
            // before that.
            if (null != _paramItemMeta1)
            {
                return "h";
            }
            else
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// Works the same way for minutes, using the meta stored by GetOptions2.
        /// </summary>
        public override string GetUnitTxt2()
        {
            if (null != _paramItemMeta2)
            {
                return "m";
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// 获取对应的下拉框的选项设置
        /// </summary>
        /// <param name="protMeta">协议元数据</param>
        /// <returns>重载实现，给出某个文件作为下拉框的选项列表资源</returns>
        protected override Dictionary<int, string> GetOptions1(ProtocolMeta protMeta)
        {
            // Storing this meta is what makes GetUnitTxt1 return "h". The list itself is built
            // below, not taken from the meta.
            ParamItemMeta paramItemMeta = protMeta.GetParamItemMeta((ushort)_dataIndex1);
            _paramItemMeta1 = paramItemMeta;
            // 用于验证数据时使用
            _options1 = new Dictionary<int, string>();
            // 实际值为0到23
            for (int i = 0; i < 24; i++)
            {
                // Key and text are the same hour, e.g. key 7 shows "7".
                _options1.Add(i, i.ToString());
            }
            return _options1;
        }
        /// <summary>
        /// 获取第二个下拉框的选项设置
        /// </summary>
        /// <param name="protMeta">协议元数据</param>
        /// <returns>分钟的选项列表</returns>
        protected override Dictionary<int, string> GetOptions2(ProtocolMeta protMeta)
        {
            // Storing this meta enables the "m" unit from GetUnitTxt2.
            ParamItemMeta paramItemMeta = protMeta.GetParamItemMeta((ushort)_dataIndex2);
            _paramItemMeta2 = paramItemMeta;
            // 用于验证数据时使用
            _options2 = new Dictionary<int, string>();
            // 实际值为0到59
            for (int i = 0; i < 60; i++)
            {
                // Keys 0 to 59 each show their own number, e.g. key 45 shows "45".
                _options2.Add(i, i.ToString());
            }
            return _options2;
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("SterilizationStartTime") as string;
        }
        #endregion

        #region 设置命令消息的生成和处理方法

        /// <summary>
        /// 命令设置方法的响应处理过程，仅负责命令功能解释和拆分
        /// 当sel == -1 时表示取消当前的设置
        /// 否则表示设置对应的值
        /// </summary>
        /// <param name="sel1">小时下拉列表中的选择值</param>
        /// <param name="sel2">分钟下拉列表中的选择值</param>
        protected override void OnSettingHandlerInternal(int sel1, int sel2)
        {
            // Both parts are required. If either list is unbuilt, or either drop-down reports -1
            // (cancel), nothing is sent.
            if (null == _options1 || -1 == sel1 || null == _options2 || -1 == sel2)
            {
                return;
            }

            // Every device gets an hour frame and a minute frame. An empty map sends nothing.
            foreach (var item in _idusInfo)
            {
                // The chosen texts are converted back to numbers, e.g. sel1 = 6 and sel2 = 30 give
                // 6 and 30. A key missing from its table throws KeyNotFoundException.
                ushort aParam = Convert.ToUInt16(_options1[sel1]);
                ushort bParam = Convert.ToUInt16(_options2[sel2]);
                // The hour frame is built first. 0x1A is the low byte of _dataIndex1 (0x711A).
                CANDeE5CmdProcessor.CreateWordFrame(item.Value, item.Key.DevInfo.IpAddress, 0x73, aParam, 0x1A);
                // The minute frame follows, with 0x1B, the low byte of _dataIndex2 (0x711B).
                CANDeE5CmdProcessor.CreateWordFrame(item.Value, item.Key.DevInfo.IpAddress, 0x73, bParam, 0x1B);
            }
        }
        #endregion

        #endregion
    }
}
