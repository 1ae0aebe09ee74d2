/*
 * Sets the floor-heating water temperature on every indoor unit in _idusInfo from a drop-down of
 * whole degrees. GetOptions has to run first. It stores the protocol item meta that GetUnitTxt
 * reads. It also fills _options with 77 to 126 when the callback reports UI conversion, and with
 * 25 to 52 otherwise. OnSettingHandlerInternal reads the chosen text back from _options. Both of
 * its branches send the value in tenths of a degree Celsius, converting from Fahrenheit first when
 * needed.
 */
using System;
using System.Collections.Generic;
using InterfaceLib;
using System.Windows;
using System.Windows.Controls.Ribbon;

namespace CANLib
{
    /// <summary>
    /// 地暖设定水温控制命令封装
    /// </summary>
    public class FloorHeaterWaterTempCtrlCmd : CANDeCommand
    {
        #region 属性
        // 具有字段值的IDU的设备信息
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        // 命令对应的数据索引(长度与协议相关)，用实际值表示
        protected readonly int _dataIndex = 0x7326;
        // 参数实际显示和实际值的映射
        protected ParamItemMeta _paramItemMeta;
        // 参数值范围选项集合
        protected Dictionary<int, string> _options;
        #endregion
        #region 方法

        #region 构造函数
        /// <summary>
        /// The map is stored by reference, so every device in it when the setting is applied gets a
        /// frame. The callback goes to the base class, and its HasUIConverted result decides which
        /// temperature list is offered.
        /// </summary>
        public FloorHeaterWaterTempCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, 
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
            // Nothing is shown as the previous value before the user picks one.
            return String.Empty;
        }
        /// <summary>
        /// 获取取得单位文本
        /// </summary>
        /// <returns></returns>
        public override string GetUnitTxt()
        {
            // _paramItemMeta is only assigned in GetOptions, so the unit text stays empty until
            // the options have been built.
            if (null != _paramItemMeta)
            {
                if (_paramItemMeta.IXConvertor.GetUnit() != String.Empty)
                {
                    return _paramItemMeta.IXConvertor.GetUnit();
                }
                else
                {
                    // Falls back to the Celsius sign when the convertor reports an empty unit.
                    return "℃";
                }
            }
            else
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// 获取当前值标题
        /// </summary>
        /// <returns></returns>
        public override string GetCurrentCaption()
        {
            return String.Empty;
        }
        /// <summary>
        /// 获取对应的下拉框的选项设置
        /// </summary>
        /// <param name="protMeta">协议元数据</param>
        /// <returns>重载实现，给出某个文件作为下拉框的选项列表资源</returns>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The meta is kept so that GetUnitTxt can later ask its convertor for the unit.
            ParamItemMeta paramItemMeta = protMeta.GetParamItemMeta((ushort)_dataIndex);
            _paramItemMeta = paramItemMeta;
            // 根据UI对象的转换标识设置可选范围
            if (_deCmdCallback.HasUIConverted())
            {
                // 华氏温度，可选范围77到126
                _options = new Dictionary<int, string>();
                // Keys 0 to 49 map to the texts "77" to "126". The key is what the dialog reports
                // back as sel.
                for(int i=0; i<50; i++)
                {
                    _options.Add(i, (77+i).ToString());
                }
                return _options;
            }
            else
            {
                // 摄氏温度，可选范围25到52
                _options = new Dictionary<int, string>();
                // Keys 0 to 27 map to the texts "25" to "52", e.g. key 3 shows "28".
                for(int i=0; i<28; i++)
                {
                    _options.Add(i,(25+i).ToString());
                }
                return _options;
            }
        }
        protected override string GetDlgCaption()
        {
            // The title comes from a resource, and the as-cast yields null if that resource is not
            // a string.
            return CAN.DevCmdCallback.FindResource("FloorHeaterWaterTemp") as string;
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
            // A null _options means GetOptions has not run yet, and -1 is the cancel selection, so
            // nothing is sent in either case.
            if (null == _options || -1 == sel)
            {
                return;
            }

            // One frame is built per device with that device's own callback and address. An empty
            // map sends nothing.
            foreach (var item in _idusInfo)
            {
                ushort sendData = 0;
                // 如果该InputBox可以UI转换，则发送UI转换后的数据
                if (_deCmdCallback.HasUIConverted())
                {
                    // Fahrenheit text becomes tenths of a degree Celsius. For example, 77 gives
                    // (45*5)/9.0*10 = 250, and 126 gives 52.22*10 = 522.2, rounded to 522. A
                    // midpoint would round away from zero.
                    sendData = (ushort)(Math.Round((((Convert.ToInt32(_options[sel]) - 32) * 5) / 9.0) * 10, MidpointRounding.AwayFromZero));
                }
                else
                {
                    // Celsius text is scaled to tenths, e.g. "25" becomes 250 and "52" becomes
                    // 520.
                    sendData = (ushort)(Convert.ToUInt16(_options[sel] )* 10);
                }
                // The 0x73 and 38 passed here equal the high and low bytes of _dataIndex (0x7326).
                CANDeE5CmdProcessor.CreateWordFrame(item.Value, item.Key.DevInfo.IpAddress, 0x73, sendData, 38);
            }

            
        }
        #endregion

        #endregion
    }
}
