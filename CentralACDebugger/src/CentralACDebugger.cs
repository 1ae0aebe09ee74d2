/*
 * Supplies WPF pieces that turn device data into on-screen text, colour and weight: two data-grid
 * converters, a labelled value control, an error-entry model and two pane helpers. The converters
 * read a DataGridCell with its DataRow and mark a boolean-parameter cell red and bold when its
 * text matches the display content from any of three panes. LeftSubDataPane keeps an observable
 * error list keyed by device address and parameter index: a true bool adds an entry and a false
 * one removes it. TopMidDataPane builds one set of TextUIItemControls per sub-area from pane
 * metadata and keeps a dictionary of TextUIItems per device. Selecting a device in a combo box
 * binds a sub-area's controls to that device's items. UpdatePane must run before AddDev or
 * selection handling, because those read PaneInfo and the lists UpdatePane builds.
 */
namespace CentralACDebugger
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using InterfaceLib;

    #region converter

    /// <summary>
    /// Multi-value converter for a data-grid cell's foreground. values[0] is cast to the
    /// DataGridCell and values[1] is expected to be its DataRow. The column's SortMemberPath is
    /// used as the DataRow column name.
    /// </summary>
    public class FGConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            SolidColorBrush result = new SolidColorBrush();
            try
            {
                // Input that is not a DataRow, or a row that is detached, skips to the default
                // return at the end.
                if (values[1] is DataRow
                        && (values[1] as DataRow).RowState != DataRowState.Detached)
                {
                    DataGridCell dataGridCell = (DataGridCell)values[0];
                    DataRow dataRow = (DataRow)values[1];
                    string header = dataGridCell.Column.SortMemberPath;

                    Type type = dataRow[header].GetType();
                    string colContent;
                    // Only columns that at least one of the three panes reports as bool parameters
                    // can be highlighted. Every other column is black.
                    if (BottomMidDataPane.IsBoolParam(header) || WaterTankDataPane.IsBoolParam(header) || HotWaterProducerDataPane.IsBoolParam(header))
                    {
                        // The cell must hold a string. Any other type makes the cast throw, and
                        // the empty catch turns that into the default.
                        colContent = (string)dataRow[header];
                        // A match with any one pane's display content is enough. The three panes
                        // are not told apart here.
                        if (colContent == BottomMidDataPane.GetBoolParamCellDispContent(header)
                            || colContent == WaterTankDataPane.GetBoolParamCellDispContent(header)
                            || colContent == HotWaterProducerDataPane.GetBoolParamCellDispContent(header))
                        {
                            // An empty cell is never highlighted, even when it equals a pane's
                            // display content.
                            if (colContent != string.Empty)
                            {
                                result = new SolidColorBrush(Colors.Red);
                                return result;
                            }
                        }
                        result = new SolidColorBrush(Colors.Black);
                    }
                    else
                    {
                        result = new SolidColorBrush(Colors.Black);
                    }
                    return result;
                }
            }
            catch
            {
            }
            // Reached for non-DataRow input, for detached rows, and whenever anything in the try
            // block throws.
            return Colors.Black;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter is one-way only; any attempt to write back throws.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Makes the same decision as FGConverter but returns Bold instead of red. The two converters
    /// must be kept in step so that red cells are also bold.
    /// </summary>
    public class FFontWeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            FontWeight result = FontWeights.Normal;
            try
            {

                // Like FGConverter, a non-DataRow value, a detached row or any exception falls
                // through to Normal.
                if (values[1] is DataRow
                        && (values[1] as DataRow).RowState != DataRowState.Detached)
                {
                    DataGridCell dataGridCell = (DataGridCell)values[0];
                    DataRow dataRow = (DataRow)values[1];
                    string header = dataGridCell.Column.SortMemberPath;

                    Type type = dataRow[header].GetType();
                    string colContent;
                    if (BottomMidDataPane.IsBoolParam(header) || WaterTankDataPane.IsBoolParam(header) || HotWaterProducerDataPane.IsBoolParam(header))
                    {
                        colContent = (string)dataRow[header];
                        if (colContent == BottomMidDataPane.GetBoolParamCellDispContent(header)
                            || colContent == WaterTankDataPane.GetBoolParamCellDispContent(header)
                            || colContent == HotWaterProducerDataPane.GetBoolParamCellDispContent(header))
                        {
                            // An empty cell stays Normal even when it matches a pane's display
                            // content.
                            if (colContent != string.Empty)
                            {
                                result = FontWeights.Bold;
                                return result;
                            }
                        }

                        result = FontWeights.Normal;
                    }
                    else
                    {
                        result = FontWeights.Normal;
                    }
                    return result;
                }
            }
            catch
            {
            }
            return FontWeights.Normal;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    #endregion converter

    #region UIItemControl

    public partial class TextUIItemControl : UserControl
    {
        public string NameLabelContent
        {
            get
            {
                return NameLabel.Text;
            }
            set
            {
                NameLabel.Text = value;
            }
        }
        public string ValueBoxContent
        {
            get
            {
                return this.ValueBox.Text;
            }
            set
            {
                ValueBox.Text = value;
            }
        }
        public string UnitLabelContent
        {
            get
            {
                return UnitLabel.Text;
            }
            set
            {
                this.UnitLabel.Text = value;
            }
        }

        /// <summary>
        /// Sets the tooltip on NameLabel only. A null or empty argument returns early and leaves
        /// any existing tooltip in place.
        /// </summary>
        public void SetToolTip(string toolTipContent)
        {
            if (toolTipContent == null || toolTipContent == string.Empty || toolTipContent.Length == 0)
            {
                return;
            }
            ToolTip labelToolTip = new ToolTip();
            labelToolTip.Content = toolTipContent;
            this.NameLabel.ToolTip = labelToolTip;
        }

        /// <summary>
        /// Parameter index that TopMidDataPane uses as the key into a device's TextUIItem
        /// dictionary when it binds this control.
        /// </summary>
        public int ParamIndex { get; set;}

        /// <summary>
        /// When this is non-null, TopMidDataPane also adds the control to its unit-updating list,
        /// so its unit and value can be refreshed later.
        /// </summary>
        public InterfaceLib.IXConvertorBase IXConvertor
        { get; set; }
        /// <summary>
        /// InitializeComponent must run first, because InitValueBox uses the ValueBox element that
        /// it creates.
        /// </summary>
        public TextUIItemControl()
        {
            this.InitializeComponent();
            InitValueBox();
        }

        protected void InitValueBox()
        {
            // The binding has no explicit source, so it reads FontWeight from the DataContext.
            // Setting the DataContext to a TextUIItem makes that item's FontWeight drive ValueBox.
            Binding bind = new Binding("FontWeight");
            this.ValueBox.SetBinding(TextBlock.FontWeightProperty, bind);
        }
    }
    #endregion UIItemControl

    #region ErrorItem 

    /// <summary>
    /// Error entry for one parameter on one device. Identity is the pair (Index, Addr);
    /// Description, times and Tip are ignored. Only Description raises PropertyChanged, so a list
    /// showing it can refresh one entry in place.
    /// </summary>
    public class ErrorItem : IEquatable<ErrorItem>, INotifyPropertyChanged
    {
        public int Index { get; set; }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Address of the device that raised the error. Together with Index it identifies the
        /// entry.
        /// </summary>
        public int Addr { get; set; }
        /// <summary>
        /// Set on each repeat report of the same error. Changing it raises no notification.
        /// </summary>
        public DateTime LastSampleTime { get; set; }
        /// <summary>
        /// Time of the first report. The description keeps this time even when the error is
        /// reported again.
        /// </summary>
        public DateTime FirSampleTime { get; set; }

        /// <summary>
        /// Help text for the parameter, taken from the application resources when the entry is
        /// created.
        /// </summary>
        public string Tip { get; set; }

        public override bool Equals(object obj)
        {
            // The "as" cast turns a non-ErrorItem argument into null, and the typed Equals returns
            // false for null.
            return this.Equals(obj as ErrorItem);
        }

        public bool Equals(ErrorItem errItem)
        {
            if (errItem == null)
                return false;
            if (ReferenceEquals(this, errItem))
                return true;

            // A subclass instance never equals a base instance, even when Index and Addr match.
            if (GetType() != errItem.GetType())
                return false;

            return (this.Index == errItem.Index && this.Addr == errItem.Addr);
        }

        public override int GetHashCode()
        {
            // Uses only Addr and Index, the same fields Equals uses, so equal items get equal
            // hashes. For example, Addr 3 and Index 5 give (3 << 16) + 5 = 196613.
            return (this.Addr << 16) + Index;
        }

        /// <summary>
        /// Null-safe equality: two nulls are equal, and one null is unequal to any item. Otherwise
        /// it defers to Equals.
        /// </summary>
        public static bool operator ==(ErrorItem lhs, ErrorItem rhs)
        {
            if (ReferenceEquals(lhs, null))
            {
                if (ReferenceEquals(rhs, null))
                    return true;
                return false;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(ErrorItem lhs, ErrorItem rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// A list that shows the item without a template displays its Description.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
        protected string _description = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
    #endregion ErrorItem

    #region aux listview Contents

    /// <summary>
    /// Error list for a left pane. It holds one ErrorItem for each device address and parameter
    /// index whose bool value is currently true, limited to the pane's devices and display items.
    /// </summary>
    public class LeftSubDataPane
    {
        public InterfaceLib.LeftDataPaneMeta PaneInfo { get; set; }
        public InterfaceLib.ProtocolMeta ProtMeta { get; set; }

        public ObservableCollection<ErrorItem> ErrorEntryCollection
        {
            get
            {
                return this._errorEntryCollection;
            }
        }

        /// <summary>
        /// Clears the entries first, so none from the previous pane remain. A null paneInfo also
        /// clears ProtMeta, and UpdateItem then does nothing until a pane is set.
        /// </summary>
        public void UpdatePane(InterfaceLib.LeftDataPaneMeta paneInfo)
        {
            this._errorEntryCollection.Clear();
            this.PaneInfo = paneInfo;
            if (PaneInfo != null)
            {
                // ProtMeta is needed by UpdateItem to build error descriptions, so it is looked up
                // here from the pane's meta key.
                ProtMeta = InterfaceLib.ProtocolMetas.GetProtocolMeta(paneInfo.MetaKey);
            }
            else
            {
                this.ProtMeta = null;
            }
        }
        /// <summary>
        /// Sends each of the device's current bool values to UpdateItem, which adds or removes its
        /// error entry. Requires PaneInfo to be set, because it is read without a null check.
        /// </summary>
        public void AddDev(InterfaceLib.Device dev)
        {
            byte ip = dev.DevInfo.IpAddress;
            // Enumerates BoolValueDic while holding the device's BoolSynObject. Other code that
            // takes the same lock cannot change the dictionary during the loop.
            lock (dev.BoolSynObject)
            {
                foreach (KeyValuePair<int, bool> pair in dev.BoolValueDic)
                {
                    if (PaneInfo.DevAddrs.Contains(ip))
                    {
                        if (PaneInfo.DispItems.Contains(pair.Key))
                        {
                            this.UpdateItem<bool>(dev.DispName, dev.DevInfo.IpAddress, pair.Key, pair.Value, dev.DevInfo.SampleTime);
                        }
                    }
                }
            }
        }

        #region 左下侧ListView错误提示

        /// <summary>
        ///     performance will not be good when there are many error items, consider not using UpdateItem, instead
        /// use SetDevUIContent if using listview in the future. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dispName"></param>
        /// <param name="devAddr"></param>
        /// <param name="beginIndex"></param>
        /// <param name="val"></param>
        /// <param name="sampleTime"></param>
        public void UpdateItem<T>(string dispName, int devAddr, int beginIndex, T val, DateTime sampleTime)
            where T : IConvertible
        {
            // Only bool values are handled. For any other T, and when no pane is set, the call
            // does nothing.
            if (PaneInfo == null || val.GetType() != typeof(bool))
            {
                return;
            }
            // Devices and parameters outside this pane are ignored. AddDev checks this too, but
            // direct callers rely on this check.
            if (!PaneInfo.DevAddrs.Contains(devAddr) || !PaneInfo.DispItems.Contains(beginIndex))
            {
                return;
            }

            // Linear search for the entry with this address and index. There is at most one,
            // because entries are only added when none is found.
            ErrorItem errItem = _errorEntryCollection.FirstOrDefault(e => e.Addr == devAddr && e.Index == beginIndex);
            //有错误,插入(如果是重复的错误信息则忽略)
            if (Convert.ToBoolean(val))
            {
                //不存在
                if (errItem == null)
                {
                    // The description has the form "time dispName:paramName boolText", using the
                    // first sample time. ProtMeta must be non-null here, which UpdatePane ensures
                    // for a non-null pane.
                    ParamItemMeta itemMeta = ProtMeta.GetParamItemMeta((ushort)beginIndex);
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append(sampleTime.ToString("HH:mm:ss"));
                    strBuilder.Append(" ");
                    strBuilder.Append(dispName);
                    strBuilder.Append(":");
                    strBuilder.Append(itemMeta.GetDispName((ushort)beginIndex));
                    strBuilder.Append(" ");
                    strBuilder.Append(itemMeta.GetBoolDispContent((ushort)beginIndex, Convert.ToBoolean(val)));
                    var newErrItem = new ErrorItem
                    {
                        Addr = devAddr,
                        Index = beginIndex,
                        FirSampleTime = sampleTime,
                        Description = strBuilder.ToString(),
                        Tip = AppResourcesDic.TryFindTip(itemMeta.GetDBParamName((ushort)beginIndex))
                    };

                    _errorEntryCollection.Add(newErrItem);
                }
                else
                {
                    // Repeat report of an existing error. The text is rebuilt from the stored
                    // FirSampleTime, so it changes only when the device name or the parameter's
                    // display text changes.
                    errItem.LastSampleTime = sampleTime;
                    //已存在，判断是否需要更新
                    ParamItemMeta itemMeta = ProtMeta.GetParamItemMeta((ushort)beginIndex);
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Append(errItem.FirSampleTime.ToString("HH:mm:ss"));
                    strBuilder.Append(" ");
                    strBuilder.Append(dispName);
                    strBuilder.Append(":");
                    strBuilder.Append(itemMeta.GetDispName((ushort)beginIndex));
                    strBuilder.Append(" ");
                    strBuilder.Append(itemMeta.GetBoolDispContent((ushort)beginIndex, Convert.ToBoolean(val)));
                    // Assigns only when the text differs, so no redundant PropertyChanged is
                    // raised on every sample.
                    if (errItem.Description != strBuilder.ToString())
                    {
                        errItem.Description = strBuilder.ToString();  //needs to fire property changed event in ErrorItem Class
                    }
                }
            }
            //无错误,删除之
            else
            {
                // A false value removes the entry if one exists. A false value for an unknown
                // entry does nothing.
                if (errItem != null)
                {
                    _errorEntryCollection.Remove(errItem);
                }
            }
        }

        protected ObservableCollection<ErrorItem> _errorEntryCollection = new ObservableCollection<ErrorItem>();
        #endregion 左下侧ListView错误提示

    }

    #endregion aux listview Contents


    #region TextBoxHelper

    /// <summary>
    /// Holds the data behind the top-middle panel. For each sub-area it keeps a list of
    /// TextUIItemControls; for each device it keeps a display name and a TextUIItem dictionary.
    /// Controls are bound to one device's items when a combo box selection changes.
    /// </summary>
    public class TopMidDataPane
    {
        /// <summary>
        /// Devices keyed by address. Entries are added and removed together with _textUIItemData,
        /// so a key in one is also a key in the other.
        /// </summary>
        private Dictionary<int, Device> _devices = new Dictionary<int, Device>();
        /// <summary>
        /// Maps each device address to its display name and its TextUIItems, which are keyed by
        /// parameter index. The combo boxes' SelectedValue is read as an entry of this dictionary.
        /// </summary>
        private NotifyDictionary<int, Tuple<string, Dictionary<int, TextUIItem>>> _textUIItemData = new NotifyDictionary<int, Tuple<string, Dictionary<int, TextUIItem>>>();
        /// <summary>
        /// Controls for each sub-area index (0 or 1), in the order of the pane's display items.
        /// Rebuilt by UpdatePane.
        /// </summary>
        private Dictionary<int, List<TextUIItemControl>> _textUIItemControls;
        /// <summary>
        /// Subset of the controls that have an IXConvertor, grouped by sub-area. Rebuilt together
        /// with _textUIItemControls.
        /// </summary>
        private Dictionary<int, List<TextUIItemControl>> _uintSIUpdatingItems;

        #region property
        public Dictionary<int, List<TextUIItemControl>> TextUIItemControls
        {
            get
            {
                return _textUIItemControls;
            }
        }

        /// <summary>
        ///     每次更新时,保存单位为SI的数据名象放在这个集合中.
        ///     其它用户都无法操作(使用范围只有此类型和UpdateSubAreaUintSILabel)
        /// </summary>
        public Dictionary<int, List<TextUIItemControl>> UintSIUpdatingItems
        {
            get
            {
                return _uintSIUpdatingItems;
            }
        }

        public NotifyDictionary<int, Tuple<string, Dictionary<int, TextUIItem>>> TextUIItemData
        {
            get
            {
                return _textUIItemData;
            }
            set
            {
                this._textUIItemData = value;
            }
        }

        public InterfaceLib.MidDataPaneMeta PaneInfo { get; set; }

        public InterfaceLib.ProtocolMeta ProtMeta { get; set; }
        #endregion property

        /// <summary>
        /// Creates separate controls for each sub-area, so two sub-areas can show two devices at
        /// once. Each control gets its name, unit, convertor and tooltip from ProtMeta. A sub-area
        /// gets a key only when it has controls, so with no display items neither dictionary has
        /// keys. Resets _uintSIUpdatingItems as a side effect.
        /// </summary>
        private Dictionary<int, List<TextUIItemControl>> GetTextUIItemControls()
        {
            Dictionary<int, List<TextUIItemControl>> ret = new Dictionary<int, List<TextUIItemControl>>();
            _uintSIUpdatingItems = new Dictionary<int, List<TextUIItemControl>>();
            for (int i = 0; i < PaneInfo.SubAreaCount; i++)
            {
                List<TextUIItemControl> lstItems = new List<TextUIItemControl>();
                List<TextUIItemControl> updatingItems = new List<TextUIItemControl>();
                for (int j = 0; j < PaneInfo.DispItems.Count; ++j)
                {
                    TextUIItemControl item = new TextUIItemControl();
                    // DispItems is read by j from 0 to Count - 1 to get the parameter index at
                    // each display position.
                    ushort paramIndex = (ushort)PaneInfo.DispItems[j];
                    var paramLabelInfo = ProtMeta.GetParamLabelInfo(paramIndex);
                    item.NameLabelContent = paramLabelInfo.Name;
                    item.UnitLabelContent = paramLabelInfo.Unit;
                    item.ParamIndex = paramIndex;
                    item.IXConvertor = paramLabelInfo.IXConvertor;
                    item.SetToolTip(AppResourcesDic.TryFindTip(paramLabelInfo.RefrenceName));

                    lstItems.Add(item);
                    if (item.IXConvertor != null)
                    {
                        updatingItems.Add(item);
                    }
                }
                if (lstItems.Count > 0)
                {
                    ret.Add(i, lstItems);
                }
                if (updatingItems.Count > 0)
                {
                    _uintSIUpdatingItems.Add(i, updatingItems);
                }
            }

            return ret;
        }

        /// <summary>
        ///     mabye inefficient
        /// </summary>
        /// <param name="subAreaSel1DevAddr"></param>
        /// <param name="subAreaSel2DevAddr"></param>
        public void UpdateSubAreaUintSILabel(int subAreaSel1DevAddr, int subAreaSel2DevAddr)
        {
            if (_uintSIUpdatingItems != null)
            {
                if (_uintSIUpdatingItems.ContainsKey(0))
                {
                    foreach (var ctrl in _uintSIUpdatingItems[0])
                    {
                        if (ctrl.IXConvertor.GetUnit() != string.Empty)
                        {
                            ctrl.UnitLabel.Text = ctrl.IXConvertor.GetUnit();
                            if (_devices.ContainsKey(subAreaSel1DevAddr))
                            {
                                // The TextUIItem is keyed by the same parameter index the control
                                // holds, so the new value reaches the item the control is bound
                                // to.
                                _textUIItemData[subAreaSel1DevAddr].Item2[(ushort)ctrl.ParamIndex].Value
                                    = _devices[subAreaSel1DevAddr].GetParamDispValue((ushort)ctrl.ParamIndex);
                            }
                        }
                    }
                }
                if (_uintSIUpdatingItems.ContainsKey(1))
                {
                    foreach (var ctrl in _uintSIUpdatingItems[1])
                    {
                        if (ctrl.IXConvertor.GetUnit() != string.Empty)
                        {
                            ctrl.UnitLabel.Text = ctrl.IXConvertor.GetUnit();
                            if (_devices.ContainsKey(subAreaSel2DevAddr))  //windows的ComboBox中点击某项,其对应值改变
                            {
                                _textUIItemData[subAreaSel2DevAddr].Item2[(ushort)ctrl.ParamIndex].Value
                                        = _devices[subAreaSel2DevAddr].GetParamDispValue((ushort)ctrl.ParamIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only adds devices that are in the pane's address list and not already added. The items
        /// are filled from the device's current values.
        /// </summary>
        public void AddDev(InterfaceLib.Device dev)
        {
            var ip = dev.DevInfo.IpAddress;
            if (!_textUIItemData.ContainsKey(ip) && PaneInfo != null && PaneInfo.DevAddrs.Contains(ip))
            {
                _textUIItemData.Add(ip, new Tuple<string, Dictionary<int, TextUIItem>>(dev.DispName, CreateTextUIItems(dev)));
                _devices.Add(ip, dev);
            }
        }

        /// <summary>
        /// Removes the device from both dictionaries. An unknown device does nothing.
        /// </summary>
        public void RemoveDev(InterfaceLib.Device dev)
        {
            var ip = dev.DevInfo.IpAddress;
            if (_textUIItemData.ContainsKey(ip))
            {
                _textUIItemData.Remove(ip);
                _devices.Remove(ip);
            }
        }

        /// <summary>
        /// Shows "--" for every parameter of a known device. Colours and weights are left as they
        /// were.
        /// </summary>
        public void SetDisconnectedDevUIContent(InterfaceLib.Device dev)
        {
            var ip = dev.DevInfo.IpAddress;
            if (_textUIItemData.ContainsKey(ip))
            {
                foreach (var pair in _textUIItemData[ip].Item2)
                {
                    pair.Value.Value = "--";
                }
            }
        }

        /// <summary>
        /// Builds one TextUIItem per display item, keyed by parameter index, with Index set to its
        /// display position. For bit parameters, true is red unless the parameter is listed in
        /// DispInvertedBoolParams, where false is red. Red also means bold. Non-bit parameters keep
        /// the item's default colour and weight.
        /// </summary>
        private Dictionary<int, TextUIItem> CreateTextUIItems(InterfaceLib.Device dev)
        {
            var ret = new Dictionary<int, TextUIItem>();
            var e = PaneInfo.DispItems.GetEnumerator();
            int index = 0;
            while (e.MoveNext())
            {
                TextUIItem uiTmpl = new TextUIItem() { Index = index };
                var protTmpl = dev.DevMeta.TemplateProtocol.GetParamItemMeta((ushort)e.Current.Value);
                uiTmpl.Value = dev.GetParamDispValue((ushort)e.Current.Value);
                if (protTmpl.IsBits)
                {
                    if (!dev.DevMeta.DispInvertedBoolParams.Contains((int)((ushort)e.Current.Value)))
                    {
                        uiTmpl.Foreground.Color = dev.GetBoolValue((ushort)e.Current.Value) ? Colors.Red : Colors.Black;
                    }
                    else
                    {
                        // Inverted parameter. For example, a parameter in DispInvertedBoolParams
                        // whose value is false ends up red and therefore bold.
                        uiTmpl.Foreground.Color = dev.GetBoolValue((ushort)e.Current.Value) ? Colors.Black : Colors.Red;
                    }
                    if (uiTmpl.Foreground.Color == Colors.Red)
                    {
                        uiTmpl.FontWeight = FontWeights.Bold;
                    }
                    else
                    {
                        uiTmpl.FontWeight = FontWeights.Normal;
                    }
                }
                ret.Add(e.Current.Value, uiTmpl);
                ++index;
            }
            return ret;
        }

        /// <summary>
        /// Clears controls, device data and devices before switching panes, so nothing from the old
        /// pane stays bound. ProtMeta must be set before GetTextUIItemControls, which reads it. A
        /// null paneInfo leaves the control dictionary empty.
        /// </summary>
        public void UpdatePane(InterfaceLib.MidDataPaneMeta paneInfo)
        {
            if (_textUIItemControls != null && _textUIItemControls.Count != 0)
            {
                this._textUIItemControls.Clear();
            }
            if (_textUIItemData.Count != 0)
            {
                this._textUIItemData.Clear();
            }
            if (_devices.Count != 0)
            {
                this._devices.Clear();
            }

            this.PaneInfo = paneInfo;
            if (PaneInfo != null)
            {
                ProtMeta = InterfaceLib.ProtocolMetas.GetProtocolMeta(paneInfo.MetaKey);
                this._textUIItemControls = this.GetTextUIItemControls();
            }
        }

        /// <summary>
        /// Points one sub-area's controls at the selected device's items. Each control gets the
        /// TextUIItem with its own ParamIndex and that item's tooltip.
        /// </summary>
        private void OnSelectionChangedInternal(int subAreaIndex, int selecedAddr)
        {
            if (selecedAddr == -1)   //clear all data context for the given sub area
            {
                // Clearing the DataContext detaches the controls from any device, so they no
                // longer show its values.
                if (_textUIItemControls.ContainsKey(subAreaIndex))
                {
                    var ctrlTmplLst = _textUIItemControls[subAreaIndex];
                    for (int i = 0; i < ctrlTmplLst.Count; ++i)
                    {
                        ctrlTmplLst[i].DataContext = null;
                        ctrlTmplLst[i].ToolTip = null;
                    }
                }
            }
            else
            {
                // A selected address is expected to be in both dictionaries, because the combo box
                // lists entries of TextUIItemData.
                var ctrlTmplLst = _textUIItemControls[subAreaIndex];
                var itemCtrlTmpl = _textUIItemData[selecedAddr].Item2;
                if (itemCtrlTmpl == null)
                {
                    return;
                }

                for (int i = 0; i < ctrlTmplLst.Count; ++i)
                {
                    var item = itemCtrlTmpl[ctrlTmplLst[i].ParamIndex];

                    ctrlTmplLst[i].DataContext = item;
                    ctrlTmplLst[i].SetToolTip(item.Tip);
                }
            }
        }

        /// <summary>
        /// The combo box's Tag chooses the sub-area: "TopLeft" means 0 and any other tag means 1. A
        /// null selection clears that sub-area.
        /// </summary>
        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var focusCtrl = e.Source as ComboBox;
            if (focusCtrl.SelectedValue != null)
            {
                // The key of the selected entry is the device address, which is passed on as the
                // selected address.
                var pair = (KeyValuePair<int, Tuple<string, Dictionary<int, TextUIItem>>>)focusCtrl.SelectedValue;
                if ((string)focusCtrl.Tag == "TopLeft")
                {
                    this.OnSelectionChangedInternal(0, pair.Key);
                }
                else
                {
                    this.OnSelectionChangedInternal(1, pair.Key);
                }
            }
            else
            {
                if ((string)focusCtrl.Tag == "TopLeft")
                {
                    this.OnSelectionChangedInternal(0, -1);
                }
                else
                {
                    this.OnSelectionChangedInternal(1, -1);
                }
            }
        }

        /// <summary>
        /// Applies one new sample to a shown device parameter. Unknown devices and parameters not
        /// on this pane are ignored. The text comes from UIUtilHelper. For bools, the colour and
        /// weight follow the same rule as CreateTextUIItems, so the two must be kept in step.
        /// </summary>
        public void UpdateDevValue<T>(int devAddr, ushort beginIndex, T vals, DateTime sampleTime)
             where T : IConvertible
        {
            if (_textUIItemData.ContainsKey(devAddr))
            {
                var itemCtrlTmplColl = _textUIItemData[devAddr].Item2;
                var dev = _devices[devAddr];
                if (itemCtrlTmplColl.ContainsKey(beginIndex))
                {
                    var textUIItem = itemCtrlTmplColl[(int)beginIndex];
                    // The item is updated in place, so controls whose DataContext is this item
                    // read the new value without being rebound.
                    textUIItem.Value = UIUtilHelper.GetParamDispContent<T>(devAddr, beginIndex, vals, _devices[devAddr]);
                    // bool types are updated here
                    if (vals.GetType() == typeof(bool))
                    {
                        // For example, true on a parameter that is not inverted gives red and
                        // bold, while true on an inverted parameter gives black and normal.
                        if (Convert.ToBoolean(vals))
                        {
                            if (dev.DevMeta.DispInvertedBoolParams.Contains((int)beginIndex))
                            {
                                textUIItem.Foreground.Color = Colors.Black;
                            }
                            else
                            {
                                textUIItem.Foreground.Color = Colors.Red;
                            }
                        }
                        else if (dev.DevMeta.DispInvertedBoolParams.Contains((int)beginIndex))
                        {
                            textUIItem.Foreground.Color = Colors.Red;
                        }
                        else
                        {
                            textUIItem.Foreground.Color = Colors.Black;
                        }

                        if (textUIItem.Foreground.Color == Colors.Red)
                        {
                            textUIItem.FontWeight = FontWeights.Bold;
                        }
                        else
                        {
                            textUIItem.FontWeight = FontWeights.Normal;
                        }
                    }
                }
            }
        }
    }
    #endregion TextBoxHelper
}
