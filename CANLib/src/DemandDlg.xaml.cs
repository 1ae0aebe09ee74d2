/*
 * Builds a window that shows each ODU device group as a check box and keeps the checked groups in
 * a shared list. The constructor fetches the device tree from the command callback, creates the
 * check boxes from it, then registers fifteen text blocks by parameter index. Each click updates
 * the list. Depending on how many groups are selected, the handler then hands the selection to the
 * host command or withdraws it, and resets the shown values. Values arrive later through
 * UpdateTxtBlockContent, keyed by the same parameter indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// DemandDlg.xaml 的交互逻辑
    /// </summary>
    public partial class DemandDlg : Window
    {
        #region Private Field
        /// <summary>
        /// Device groups keyed by an int id, set once in the constructor. The key is what each ODU
        /// check box stores in its Tag.
        /// </summary>
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        private IDeCommandCallback _iDeCmdCallback;

        /// <summary>
        /// 指示是否执行UpdateSingleSysContent函数
        /// </summary>
        private bool _enableUpdateSingleSysContent = false;

        /// <summary>
        /// 对话框所在命令
        /// </summary>
        private DemandCmd _hostCmd;

        /// <summary>
        /// Maps a parameter index to the text block that shows that parameter. The keys are fixed
        /// in InitTxtBlocksDic, and UpdateTxtBlockContent ignores any other index.
        /// </summary>
        private Dictionary<int, TextBlock> _txtBlocks = new Dictionary<int, TextBlock>();
        #endregion

        #region Protected Field
        /// <summary>
        /// 存储当前选择的所有设备组。
        /// </summary>
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();
        #endregion

        #region Public Property
        public bool EnableUpdateSingleSysContent
        {
            get { return _enableUpdateSingleSysContent; }
            set { _enableUpdateSingleSysContent = false; }
        }
        /// <summary>
        /// Returns the field itself, not a copy, so callers see every add and remove made by the
        /// click handler.
        /// </summary>
        public List<IDeviceGroupCallback> SelDeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
        }
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// DemandDlg.xaml的构造函数，初始化需求对话框。1、初始化Panel面板。
        /// </summary>
        /// <param name="iDeCmdCallback">The i DE cmd callback.</param>
        /// <param name="hostCmd">The host cmd.</param>
        public DemandDlg(IDeCommandCallback iDeCmdCallback, DemandCmd hostCmd)
        {
            // Must run first so that ODUsPanel and the named text blocks exist before the init
            // methods below use them.
            InitializeComponent();
            _iDeCmdCallback = iDeCmdCallback;
            // Loaded before InitODUsPanel, which builds the check boxes from this data. A null
            // result leaves the panel empty.
            _deviceTreeData = _iDeCmdCallback.GetDevicesTreeData();
            _hostCmd = hostCmd;

            InitODUsPanel();
            InitTxtBlocksDic();
            InitAllButtons(false);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Each key is a parameter index that UpdateTxtBlockContent looks up. Dictionary.Add throws
        /// on a repeated key, so this must run only once per instance.
        /// </summary>
        private void InitTxtBlocksDic()
        {
            _txtBlocks.Add(10330, this.MemoryErrorCode1ODUModuleNumTxtBlock);
            _txtBlocks.Add(12880, this.MemoryErrorCode1TxtBlock);
            _txtBlocks.Add(10068, this.MemoryErrorCode1HappenTimeTxtBlock);
            _txtBlocks.Add(10331, this.MemoryErrorCode2ODUModuleNumTxtBlock);
            _txtBlocks.Add(12882, this.MemoryErrorCode2TxtBlock);
            _txtBlocks.Add(10071, this.MemoryErrorCode2HappenTimeTxtBlock);
            _txtBlocks.Add(10332, this.MemoryErrorCode3ODUModuleNumTxtBlock);
            _txtBlocks.Add(12884, this.MemoryErrorCode3TxtBlock);
            _txtBlocks.Add(10074, this.MemoryErrorCode3HappenTimeTxtBlock);
            _txtBlocks.Add(10333, this.MemoryErrorCode4ODUModuleNumTxtBlock);
            _txtBlocks.Add(12886, this.MemoryErrorCode4TxtBlock);
            _txtBlocks.Add(10077, this.MemoryErrorCode4HappenTimeTxtBlock);
            _txtBlocks.Add(10334, this.MemoryErrorCode5ODUModuleNumTxtBlock);
            _txtBlocks.Add(12888, this.MemoryErrorCode5TxtBlock);
            _txtBlocks.Add(10080, this.MemoryErrorCode5HappenTimeTxtBlock);
        }
        private void InitAllButtons(bool isEnable)
        {
            InitSingleODUButtons(isEnable);
            InitMultiSysButtons(isEnable);
        }

        private void InitSingleODUButtons(bool isEnable)
        {
        }

        private void InitMultiSysButtons(bool isEnable)
        {
        }

        /// <summary>
        /// 设置ODUS选择面板内的值。
        /// </summary>
        private void InitODUsPanel()
        {
            if (_deviceTreeData != null)
            {
                // Iterates in the dictionary's key order, and only groups whose category is ODU
                // get a check box.
                foreach (var item in _deviceTreeData)
                {
                    if (item.Value.DeviceGroupCat == DevGroupCat.ODU)
                    {
                        CheckBox checkBox = new CheckBox();
                        checkBox.Width = 110;
                        checkBox.Content = item.Value.Name;
                        // The key is boxed as an int, and the click handler casts it back to find
                        // the group in _deviceTreeData.
                        checkBox.Tag = item.Key;
                        checkBox.Click += new RoutedEventHandler(ODUCheckBox_Click);
                        ODUsPanel.Children.Add(checkBox);
                    }
                }
            }
        }

        #endregion

        #region Event Handler
        private void ODUCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Source is the check box that raised the click. If it is not a check box the
            // selection stays as it is, but the count-based update below still runs.
            CheckBox sourceChk = e.Source as CheckBox;
            if (sourceChk != null)
            {
                bool? isChecked = sourceChk.IsChecked;
                // IsChecked is a nullable bool, so only an explicit true adds the group. False or
                // null removes it if it is present.
                if (isChecked == true)
                    SelDeviceGroups.Add(_deviceTreeData[(int)sourceChk.Tag]);
                else if (SelDeviceGroups.Contains(_deviceTreeData[(int)sourceChk.Tag]))
                    SelDeviceGroups.Remove(_deviceTreeData[(int)sourceChk.Tag]);
            }
            // Three cases by selection size. None withdraws the host command and blanks every
            // value. One passes the selection to the host command and enables the buttons. More
            // than one blanks the single-ODU blocks, shows "*" placeholders and withdraws the host
            // command.
            if (SelDeviceGroups.Count == 0)//如果没有选择则传空值
            {
                EnableDispIDUTxtBlocksContent(false);
                ResetAllCurrTxtBlocksContent();
                InitAllButtons(false);
            }
            else if (SelDeviceGroups.Count == 1)//单选ODU
            {
                EnableDispIDUTxtBlocksContent(true);
                InitAllButtons(true);
            }
            else//选择多台ODU,不使能相关按钮
            {
                ResetSingleODUTxtBlocksContent();
                ResetMultiSelCurrTxtBlocksContent("*");
                InitSingleODUButtons(false);
                
                EnableDispIDUTxtBlocksContent(false);
            }
        }

        private void ResetAllCurrTxtBlocksContent()
        {
            ResetSingleODUTxtBlocksContent();
            ResetMultiSelCurrTxtBlocksContent("");
        }

        private void ResetMultiSelCurrTxtBlocksContent(string content)
        {
        }

        /// <summary>
        /// Blanks the text of every block registered in _txtBlocks. Tooltips set by
        /// UpdateTxtBlockContent keep their last value.
        /// </summary>
        private void ResetSingleODUTxtBlocksContent()
        {
            foreach (var item in _txtBlocks)
            {
                item.Value.Text = "";
            }
        }

        /// <summary>
        /// True gives the host command the current selection list, and false gives it null.
        /// </summary>
        private void EnableDispIDUTxtBlocksContent(bool isEnable)
        {
            if (isEnable)
                _hostCmd.SetActiveCmd(SelDeviceGroups);
            else
                _hostCmd.SetActiveCmd(null);
        }

        /// <summary>
        /// Removes all check boxes and rebuilds them from _deviceTreeData. SelDeviceGroups is not
        /// changed here.
        /// </summary>
        private void RefreshSystemsPanel()
        {
            ODUsPanel.Children.Clear();
            InitODUsPanel();
        }

        /// <summary>
        /// Updates the text block content.
        /// </summary>
        /// <param name="paramIndex">参数索引</param>
        /// <param name="content">参数值</param>
        public void UpdateTxtBlockContent(int paramIndex, string content)
        {
            // Example: UpdateTxtBlockContent(12880, "E1") sets the text and tooltip of
            // MemoryErrorCode1TxtBlock to "E1". An index not in _txtBlocks, such as 1, does
            // nothing.
            if (_txtBlocks.ContainsKey(paramIndex))
            {
                _txtBlocks[paramIndex].Text = content;
                _txtBlocks[paramIndex].ToolTip = content;
            }
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }
    }
}
