/*
 * Keeps the parameter display for a data pane with one or more sub-areas, each showing the same
 * parameter list for one selected device. UpdatePane must run first: it clears all state, stores
 * the pane layout, resolves its protocol and builds a row of TextUIItemControl for each sub-area.
 * AddDev and RemoveDev then keep a per-address table of display items in step with a per-address
 * Device table. UpdateDevValue rewrites items as samples arrive. A combo-box selection change
 * binds a sub-area's controls to the chosen device's items, so later value changes show without
 * rebuilding controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using InterfaceLib;

namespace CentralACDebugger
{
    /// <summary>
    /// 数据显示面板
    /// </summary>
    public class LeftMidDataPane
    {
        /// <summary>
        /// Device per address. Its keys match those of _textUIItemData, because AddDev, RemoveDev
        /// and UpdatePane change both tables together.
        /// </summary>
        private Dictionary<int, Device> _devices = new Dictionary<int, Device>();

        /// <summary>
        /// Controls per sub-area index. This stays null until UpdatePane receives a non-null
        /// layout.
        /// </summary>
        private Dictionary<int, List<TextUIItemControl>> _textUIItemControls;   
        /// <summary>
        /// Per device address, this holds the device's display name and its items keyed by
        /// parameter index.
        /// </summary>
        private NotifyDictionary<int, Tuple<string, Dictionary<int, TextUIItem>>> _textUIItemData = new NotifyDictionary<int, Tuple<string, Dictionary<int, TextUIItem>>>();

        public Dictionary<int, List<TextUIItemControl>> TextUIItemControls
        {
            get { return _textUIItemControls; }
        }

        /// <summary>
        /// 绑定的数据库
        /// </summary>
        public NotifyDictionary<int, Tuple<string, Dictionary<int, TextUIItem>>> TextUIItemData
        {
            get { return _textUIItemData; }
            set { _textUIItemData = value; }
        }

        /// <summary>
        /// 数据面板层信息
        /// </summary>
        public MidDataPaneMeta PaneInfo { get; set; }

        /// <summary>
        /// 协议信息
        /// </summary>
        public ProtocolMeta ProtMeta { get; set; }

        /// <summary>
        /// Subset of each sub-area's controls whose parameter has a unit convertor. It is rebuilt
        /// whenever the controls are rebuilt.
        /// </summary>
        private Dictionary<int, List<TextUIItemControl>> _uintSIUpdatingItems;

        public Dictionary<int, List<TextUIItemControl>> UintSIUpdatingItems
        {
            get { return _uintSIUpdatingItems; }
        }

        /// <summary>
        /// Builds an identical set of controls for every sub-area, one per display item in layout
        /// order. Each takes its name, unit, convertor and tooltip from the protocol. A sub-area
        /// gets an entry only when it has controls, so an empty DispItems leaves both dictionaries
        /// empty.
        /// </summary>
        private Dictionary<int, List<TextUIItemControl>> GetTextUIItemControls()
        {
            var textUIItemControls = new Dictionary<int, List<TextUIItemControl>>();
            _uintSIUpdatingItems = new Dictionary<int, List<TextUIItemControl>>();
            // Example: SubAreaCount 2 and three display items give keys 0 and 1, each holding
            // three controls.
            for (int subAreaIndex = 0; subAreaIndex < PaneInfo.SubAreaCount; subAreaIndex++)
            {
                var itemControls = new List<TextUIItemControl>();
                var uintSIUpdatableControls = new List<TextUIItemControl>();
                for (int i = 0; i < this.PaneInfo.DispItems.Count; i++)
                {
                    TextUIItemControl vc = new TextUIItemControl();
                    var paramIndex = (ushort)this.PaneInfo.DispItems[i];

                    ParamLabelInfo pli = ProtMeta.GetParamLabelInfo(paramIndex);
                    
                    vc.NameLabelContent = pli.Name;
                    vc.UnitLabelContent = pli.Unit;
                    vc.ParamIndex = paramIndex;
                    vc.IXConvertor = pli.IXConvertor;

                    vc.SetToolTip(AppResourcesDic.TryFindTip(pli.RefrenceName));

                    itemControls.Add(vc);
                    // Only convertible controls need their unit label refreshed later by
                    // UpdateSubAreaUintSILabel.
                    if(vc.IXConvertor != null)
                    {
                        uintSIUpdatableControls.Add(vc);
                    }
                }

                if (itemControls.Count > 0)
                {
                    textUIItemControls.Add(subAreaIndex, itemControls);
                }
                if (uintSIUpdatableControls.Count > 0)
                {
                    _uintSIUpdatingItems.Add(subAreaIndex, uintSIUpdatableControls);
                }
            }

            return textUIItemControls;
        }

        /// <summary>
        /// Refreshes the unit labels of convertible controls in sub-areas 0 and 1 and recomputes
        /// the values of the device shown in each, given by address. No other sub-area is touched.
        /// </summary>
        public void UpdateSubAreaUintSILabel(int subAreaSel1DevAddr,int subAreaSel2DevAddr)
        {
            if(_uintSIUpdatingItems != null)
            {
                if (_uintSIUpdatingItems.ContainsKey(0))
                {
                    var items = _uintSIUpdatingItems[0];
                    foreach (var item in items)
                    {
                        var convertor = item.IXConvertor;
                        // A convertor that reports an empty unit keeps its current label and
                        // value.
                        if (convertor.GetUnit() != string.Empty)
                        {
                            item.UnitLabel.Text = convertor.GetUnit();

                            // The value is read again from the device so it matches the newly
                            // reported unit. An address with no stored device updates only the
                            // label.
                            if (_devices.ContainsKey(subAreaSel1DevAddr))
                            {
                                _textUIItemData[subAreaSel1DevAddr].Item2[(int)item.ParamIndex].Value = _devices[subAreaSel1DevAddr].GetParamDispValue((ushort)item.ParamIndex);
                            }
                        }
                    }
                }
                if (_uintSIUpdatingItems.ContainsKey(1))
                {
                    var items = _uintSIUpdatingItems[1];
                    foreach (var item in items)
                    {
                        var convertor = item.IXConvertor;
                        if (convertor.GetUnit() != string.Empty)
                        {
                            item.UnitLabel.Text = convertor.GetUnit();

                            if (_devices.ContainsKey(subAreaSel2DevAddr))
                            {
                                _textUIItemData[subAreaSel2DevAddr].Item2[(int)item.ParamIndex].Value = _devices[subAreaSel2DevAddr].GetParamDispValue((ushort)item.ParamIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 增加设备
        /// </summary>
        /// <param name="dev">设备</param>
        public void AddDev(Device dev)
        {
            // The key is the device's one-byte IpAddress, so it lies in 0 to 255.
            byte addr = dev.DevInfo.IpAddress;

            //检查Dictionary中，data中是否已有该 addr 的模块的记录
            if (!_textUIItemData.ContainsKey(addr))
            {
                //模块地址不在当前数据库的关注模块列表中，不添加
                if (PaneInfo != null && PaneInfo.DevAddrs.Contains(addr))
                {
                    //在数据库中增加此模块项
                    _textUIItemData.Add(addr, new Tuple<string, Dictionary<int, TextUIItem>>(dev.DispName, CreateTextUIItems(dev)));
                    // A device already present is ignored. So is one whose address is not in the
                    // pane's DevAddrs, and every device while PaneInfo is null.
                    _devices.Add(addr, dev);
                }
            }
        }

        /// <summary>
        /// 删除存在于数据库中的设备
        /// </summary>
        /// <param name="dev">设备</param>
        public void RemoveDev(Device dev)
        {
            // Removing a device that was never added does nothing.
            byte addr = dev.DevInfo.IpAddress;
            if (_textUIItemData.ContainsKey(addr))
            {
                _textUIItemData.Remove(addr);
                _devices.Remove(addr);
            }

        }

        /// <summary>
        /// 设置断开连接后模块界面数据的显示
        /// </summary>
        /// <param name="dev">选择ip的模块</param>
        public void SetDisconnectedDevUIContent(Device dev)
        {
            byte addr = dev.DevInfo.IpAddress;
            if (this._textUIItemData.ContainsKey(addr))
            {
                foreach (var aitem in _textUIItemData[addr].Item2)
                {
                    // Only the text is replaced; colour and weight keep their last values.
                    aitem.Value.Value = "--";
                }
            }
        }

        /// <summary>
        /// 创建调试界面中呈现的参数条目
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        private Dictionary<int, TextUIItem> CreateTextUIItems(Device dev)
        {
            // Builds the device's items keyed by parameter index, with Index holding the position
            // in the layout. A parameter listed twice in DispItems makes Dictionary.Add throw.
            var list = new Dictionary<int, TextUIItem>();

            var enumerator = this.PaneInfo.DispItems.GetEnumerator();
            int i = 0;
            while (enumerator.MoveNext())
            {
                var item = new TextUIItem();
                item.Index = i;
                var paramItemMeta = dev.DevMeta.TemplateProtocol.GetParamItemMeta((ushort)(enumerator.Current.Value));
                item.Value = dev.GetParamDispValue((ushort)(enumerator.Current.Value));
                item.Foreground.Color = System.Windows.Media.Colors.Black;

                //是否为布尔值字段，对于布尔值字段需要进行红色显示
                if (paramItemMeta.IsBits)
                {
                    // Bit fields start red when their boolean value is true.
                    item.Foreground.Color = dev.GetBoolValue((ushort)(enumerator.Current.Value)) ? System.Windows.Media.Colors.Red : System.Windows.Media.Colors.Black;
                }

                //对于含有关键字眼的值进行红色显示
                if (item.Value == "是" || item.Value == "开" || item.Value == "有"
                    || item.Value == "Yes" || item.Value == "On" || item.Value == "Has")
                {
                    item.Foreground.Color = System.Windows.Media.Colors.Red;
                }
                // UpdateDevValue applies the same colour rules. Text is black by default and red
                // for a true bit or a keyword value such as "On", and every red item is bold.
                if (item.Foreground.Color == System.Windows.Media.Colors.Red)
                {
                    item.FontWeight = System.Windows.FontWeights.Bold;
                }
                else
                {
                    item.FontWeight = System.Windows.FontWeights.Normal;
                }

                list.Add(enumerator.Current.Value, item);
                i++;
            }
            return list;
        }

        /// <summary>
        /// 根据配置文件信息更新界面
        /// </summary>
        /// <param name="paneInfo">界面信息</param>
        public void UpdatePane(MidDataPaneMeta paneInfo)
        {
            // All controls, items and devices are dropped before the new layout applies, so
            // devices must be added again afterwards.
            if (this._textUIItemControls != null)
            {
                if (this._textUIItemControls.Count > 0)
                {
                    this._textUIItemControls.Clear();
                }
            }

            if (this._textUIItemData.Count > 0)
            {
                this._textUIItemData.Clear();
            }

            if (this._devices.Count > 0)
            {
                this._devices.Clear();
            }

            PaneInfo = paneInfo;
            if (PaneInfo != null)
            {
                // A null layout leaves the old controls dictionary in place but empty, and leaves
                // ProtMeta unchanged.
                ProtMeta = ProtocolMetas.GetProtocolMeta(PaneInfo.MetaKey);
                this._textUIItemControls = GetTextUIItemControls();
            }
        }

        /// <summary>
        /// 选择框选择改变后更新子区域的显示
        /// </summary>
        /// <param name="subAreaIndex">子区域序号</param>
        /// <param name="selecedAddr">选择的设备地址</param>
        private void OnSelectionChangedInternal(int subAreaIndex, int selecedAddr)
        {
            //如果设备地址为-1则将界面清空，否则加载相应的设备数据
            if (selecedAddr == -1)
            {
                // Clearing a sub-area that has no controls does nothing.
                if (this._textUIItemControls.ContainsKey(subAreaIndex))
                {
                    var list = _textUIItemControls[subAreaIndex];
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i].DataContext = null;//此处需要清空DataContext而不是清除Tag，否则清空Tag以后重新增加数据项的时候无法再绑定，因为被清空的DataContext并不会被重新通知
                        list[i].ToolTip = null;
                    }
                }
            }
            else
            {
                // Precondition: the sub-area must have controls and the address must be in
                // _textUIItemData, or the indexers throw.
                var list = this._textUIItemControls[subAreaIndex];
                var dataafterchange = this._textUIItemData[selecedAddr].Item2;
                if (dataafterchange == null)
                {
                    return;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    // Each control finds its item by the parameter index it was built with, which
                    // CreateTextUIItems also used as the key.
                    var itemtodisp = dataafterchange[list[i].ParamIndex];
                    list[i].DataContext = itemtodisp;
                    list[i].SetToolTip(itemtodisp.Tip);
                }
            }
        }

        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box lists entries of TextUIItemData. The selected value is therefore cast
            // to that key/value pair, and its key is the device address.
            var comboBox = e.Source as ComboBox;
            if (comboBox.SelectedValue != null)
            {
                var selected = (KeyValuePair<int, Tuple<string, Dictionary<int, TextUIItem>>>)comboBox.SelectedValue;
                // Tag "TopLeft" selects sub-area 0; any other tag selects sub-area 1.
                if ((string)comboBox.Tag == "TopLeft")
                {
                    OnSelectionChangedInternal(0, selected.Key);
                }
                else
                {
                    OnSelectionChangedInternal(1, selected.Key);
                }
            }
            else
            {
                // A cleared selection passes -1, which unbinds the sub-area.
                if ((string)comboBox.Tag == "TopLeft")
                {
                    OnSelectionChangedInternal(0, -1);
                }
                else
                {
                    OnSelectionChangedInternal(1, -1);
                }
            }
        }

        /// <summary>
        /// 依据参数地址更新接口
        /// </summary>
        /// <param name="devAddr">被刷新的设备地址</param>
        /// <param name="beginIndex">参数地址</param>
        public void UpdateDevValue<T>(int devAddr, ushort beginIndex, T vals, DateTime sampleTime)where T : IConvertible
        {
            //key 为该模块在容器中的地址位置
            if (_textUIItemData.ContainsKey(devAddr))
            {
                // Samples are dropped for an unknown device or for a parameter index the pane does
                // not show.
                var list = this._textUIItemData[devAddr].Item2;
                var device = _devices[devAddr];
                if (list.ContainsKey(beginIndex))
                {
                    var item = list[beginIndex];

                    // UIUtilHelper formats the sample using the device, and the text is then
                    // coloured by the rules in CreateTextUIItems.
                    item.Value = UIUtilHelper.GetParamDispContent<T>(devAddr, beginIndex, vals,device);
                    item.Foreground.Color = System.Windows.Media.Colors.Black;

                    // Example: a bool sample of true gives red bold text. An int sample turns red
                    // only when its formatted text is a keyword.
                    if (vals.GetType() == typeof(Boolean) && Convert.ToBoolean(vals))
                    {
                        item.Foreground.Color = Colors.Red;
                    }
                    
                    //如果包含关键字眼的数据，按照红色字体显示
                    if (item.Value == "是" || item.Value == "开" || item.Value == "有"
                        || item.Value == "Yes" || item.Value == "On" || item.Value == "Has")
                    {
                        item.Foreground.Color = Colors.Red;
                    }

                    if (item.Foreground.Color == Colors.Red)
                    {
                        item.FontWeight = System.Windows.FontWeights.Bold;
                    }
                    else
                    {
                        item.FontWeight = System.Windows.FontWeights.Normal;
                    }

                }
            }
        }
    }
}
