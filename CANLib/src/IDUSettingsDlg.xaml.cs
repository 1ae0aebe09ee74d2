/*
 * Dialog for picking outdoor-unit systems, then indoor units within them, and launching setting
 * commands on the picked units. System check boxes are built once from the tree data the command
 * callback supplies; ticking or unticking one rebuilds the unit check boxes from every ticked
 * group and drops the unit selection. Each unit click goes through SelectIDU, which keeps SelIDUs
 * and SelDevGroups in step and sets buttons, current-value text blocks and the host command's
 * active target by how many units are selected. Button handlers create a command owned by the host
 * command's Owner and run ExecuteEx on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

using InterfaceLib;
using System.Diagnostics;

namespace CANLib
{
    public partial class IDUSettingsDlg : Window
    {
        /// <summary>
        /// Units currently ticked, in click order; SelectIDU keeps this in step with SelDevGroups,
        /// and InitIDUsPanel empties it whenever the unit panel is rebuilt.
        /// </summary>
        public List<Device> SelIDUs
        {
            get { return _selIDUs; }
            set { _selIDUs = value; }
        }


        /// <summary>
        /// The live list of groups whose system box is ticked, in tick order; SysCheckBox_Click
        /// adds and removes through this getter, and InitIDUsPanel builds the unit boxes from it.
        /// </summary>
        public List<IDeviceGroupCallback> SelDeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
        }

        /// <summary>
        /// Maps each ticked unit to its group callback; this is the dictionary the multi-unit
        /// commands receive and the host gets as its active target.
        /// </summary>
        public Dictionary<Device, IDeviceGroupCallback> SelDevGroups
        {
            get { return _selDevGroups; }
            set { _selDevGroups = value; }
        }

        /// <summary>
        /// 记录当前选择的设备组号
        /// </summary>
        private int currentgroupNo = -1;

        private List<Device> _selIDUs = new List<Device>();
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();
        private Dictionary<Device, IDeviceGroupCallback> _selDevGroups = new Dictionary<Device, IDeviceGroupCallback>();
        /// <summary>
        /// Unit check boxes in creation order; Select All and Invert walk this list, and its count
        /// against SelIDUs tells whether every box is ticked.
        /// </summary>
        private List<CheckBox> _iduCheckBoxs = new List<CheckBox>();

        /// <summary>
        /// Groups keyed by group number; system boxes carry these keys in Tag, and SelectIDU
        /// indexes it with a unit's GroupNO.
        /// </summary>
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        private IDeCommandCallback _iDeCmdCallback;
        private bool _enableUpdateSingleSysContent;
        /// <summary>
        /// Receives the active target through SetActiveCmd, and its Owner becomes the owner of
        /// every command launched from this dialog.
        /// </summary>
        private IDUSettingsCmd _hostCmd;

        public bool EnableUpdateSingleSysContent
        {
            get { return _enableUpdateSingleSysContent; }
            set { _enableUpdateSingleSysContent = false; }
        }

        /// <summary>
        /// The tree data is captured before InitSystemsPanel because that method builds the system
        /// boxes from it; all buttons start disabled since no unit is selected yet.
        /// </summary>
        public IDUSettingsDlg(IDeCommandCallback iDeCmdCallback, IDUSettingsCmd hostCmd)
        {
            InitializeComponent();
            _iDeCmdCallback = iDeCmdCallback;
            _deviceTreeData = _iDeCmdCallback.GetDevicesTreeData();
            _hostCmd = hostCmd;
            InitSystemsPanel();
            InitAllButtons(false);
            //遮住敏感部分
            if (CAN.DevCmdCallback.IsMaskTopSecretPart())
            {
                TopSecretGrid.Visibility = Visibility.Collapsed;
            }
            SelectAllBtn.Width = 100;

            SelectAllBtn.Click += new RoutedEventHandler(SelectAllBtn_Click);
            SelectInvertedBtn.Click += new RoutedEventHandler(SelectInvertedBtn_Click);
        }

        /// <summary>
        /// Flips every unit box, ticked to unticked and the reverse, each through SelectIDU so the
        /// collections, buttons and value blocks follow.
        /// </summary>
        void SelectInvertedBtn_Click(object sender, RoutedEventArgs e)
        {
            // A copy of the selection is taken first because SelectIDU adds to and removes from
            // _selIDUs inside the loop; testing the live list would see units ticked earlier in
            // the same pass.
            List<Device> checkedList = new List<Device>();
            foreach (var item in _selIDUs)
            {
                checkedList.Add(item);
            }

            foreach (var item in _iduCheckBoxs)
            {
                if (!checkedList.Contains(item.Tag as Device))
                {
                    item.IsChecked = true;
                    SelectIDU(item);
                }
                else
                {
                    item.IsChecked = false;
                    SelectIDU(item);
                }
            }
        }

        /// <summary>
        /// Ticks only boxes whose unit is not yet selected, so SelectIDU never adds a unit twice;
        /// when the counts already match nothing happens. With 4 boxes and 1 ticked, three
        /// SelectIDU calls take the count to 2, 3 and 4.
        /// </summary>
        void SelectAllBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_selIDUs.Count != _iduCheckBoxs.Count)
            {
                foreach (var item in _iduCheckBoxs)
                {
                    if (!_selIDUs.Contains(item.Tag as Device))
                    {
                        item.IsChecked = true;
                        SelectIDU(item);
                    }                    
                }
            }
        }

        /// <summary>
        /// Makes one box per group whose category is ODU, labelled with the group name and tagged
        /// with its integer key so SysCheckBox_Click can index the tree data; groups of any other
        /// category get no box.
        /// </summary>
        private void InitSystemsPanel()
        {
            if (_deviceTreeData != null)
            {
                foreach (var item in _deviceTreeData)
                {
                    if (item.Value.DeviceGroupCat == DevGroupCat.ODU)
                    {
                        CheckBox cb = new CheckBox();
                        cb.Width = 110;
                        cb.Content = item.Value.Name;
                        cb.Tag = item.Key;
                        cb.Click += SysCheckBox_Click;
                        SystemsPanel.Children.Add(cb);
                    }
                }
            }
        }

        /// <summary>
        /// 选择或取消选择系统(设备组)
        /// </summary>
        void SysCheckBox_Click(object sender, RoutedEventArgs e)
        {            
            // Ticking adds the group and rebuilds the unit panel; unticking removes it only if
            // listed, then rebuilds the same way. Both paths discard the whole unit selection, so
            // the host loses its active target, value blocks are cleared and all buttons are
            // disabled.
            CheckBox cb = e.Source as CheckBox;
            if (cb != null)
            {
                if (cb.IsChecked == true)
                {
                    this.SelDeviceGroups.Add(_deviceTreeData[(int)cb.Tag]);
                    // Set to the latest ticked group and never set back to -1, so once any system
                    // has been ticked InitIDUsPanel no longer takes its early return.
                    currentgroupNo = (int)cb.Tag;
                    IDUsPanel.Children.Clear();
                    InitIDUsPanel();
                    EnableDispIDUTxtBlocksContent(false);
                    ResetAllCurrTxtBlocksContent();
                    InitAllButtons(false);
                }
                else
                {
                    if (this.SelDeviceGroups.Contains(_deviceTreeData[(int)cb.Tag]))
                    {
                        this.SelDeviceGroups.Remove(_deviceTreeData[(int)cb.Tag]);
                       IDUsPanel.Children.Clear();
                        InitIDUsPanel();
                        EnableDispIDUTxtBlocksContent(false);
                        ResetAllCurrTxtBlocksContent();
                        InitAllButtons(false);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the unit boxes and both selection collections before rebuilding, so no unit stays
        /// selected once its box is gone; the caller clears IDUsPanel.Children first, and this
        /// method only adds to it.
        /// </summary>
        private void InitIDUsPanel()
        {
            _iduCheckBoxs.Clear();
            this.SelIDUs.Clear();
            this.SelDevGroups.Clear();
            if (currentgroupNo == -1)
            {
                return;
            }
            SortedDictionary<int, CheckBox> _checkboxButtons = new SortedDictionary<int, CheckBox>();
            if (_deviceTreeData != null)
            {
                //遍历当前已经选择的设备组
                foreach (var groupItem in SelDeviceGroups)
                {
                    foreach (var item in groupItem.Devices)
                    {
                        //先判断是否为室内机
                        if (item.Value.DevInfo.IpAddress > 0x1f)
                        {                            
                            // Besides the address test above, a unit needs a display name
                            // containing one of the two markers and must be active to get a box;
                            // the Device itself goes in Tag for SelectIDU.
                            if (item.Value.DispName.Contains("内机") || item.Value.DispName.Contains("IDU"))
                            {
                                if (item.Value.IsActive)
                                {
                                    CheckBox cb = new CheckBox();
                                    cb.Content = item.Value.DispName;
                                    cb.Width = 110;
                                    cb.Tag = item.Value;
                                    cb.Click += IDUCheckBox_Click;
                                    _iduCheckBoxs.Add(cb);
                                    IDUsPanel.Children.Add(cb);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-unit buttons act on one unit; multi-unit buttons take the whole selection
        /// dictionary.
        /// </summary>
        private void InitAllButtons(bool isEnable)
        {
            InitSingleIDUButtons(isEnable);
            InitMultiIDUsButtons(isEnable);
        }

        private void InitSingleIDUButtons(bool isEnable)
        {
            IDUAddrBtn.IsEnabled = isEnable;
            FilterWashingTimeBtn.IsEnabled = isEnable;
            IDUHeatAreaProtBtn.IsEnabled = isEnable;
            CancelFilterWashingBtn.IsEnabled = isEnable;
        }

        private void InitMultiIDUsButtons(bool isEnable)
        {
            IDUFanStatPresBtn.IsEnabled = isEnable;
            IDUEnvTsorPosBtn.IsEnabled = isEnable;
            IDUPoweronStatusBtn.IsEnabled = isEnable;
            IDUBackWindTsorHeatAdjustBtn.IsEnabled = isEnable;
            IDUBackWindTsorCoolAdjustBtn.IsEnabled = isEnable;
            DCNewFANStaticPressureBtn.IsEnabled = isEnable;
            DoubleHeatBtn.IsEnabled = isEnable;
            ConstTempCtrlBtn.IsEnabled = isEnable;
            HighLowIDUModeBtn.IsEnabled = isEnable;
            
        }


        private void MaskTopSecretPart(Visibility isVisible)
        {
        }

        private void IDUCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SelectIDU(e.Source as CheckBox);
        }

        /// <summary>
        /// Applies one box's state to SelIDUs and SelDevGroups, then sets the UI by count: zero
        /// disables everything and clears values, one enables all buttons and hands the selection
        /// to the host, more than one disables single-unit buttons, shows * in the three shared
        /// value blocks and clears the host's target. A null box skips the update but still
        /// reapplies the UI for the current count.
        /// </summary>
        private void SelectIDU(CheckBox cbox)
        {
            if (cbox != null)
            {
                try
                {
                    if (cbox.IsChecked == true)
                    {
                        this.SelIDUs.Add(cbox.Tag as Device);
                        // The group comes from the unit's own GroupNO, not currentgroupNo, so
                        // units from several ticked groups map to their own callbacks.
                        // Dictionary.Add throws on a key already present and the indexer on a
                        // missing group number; either is caught below and only written to Trace.
                        this.SelDevGroups.Add(cbox.Tag as Device, _deviceTreeData[(cbox.Tag as Device).DevInfo.GroupNO]);
                    }
                    else
                    {
                        this.SelIDUs.Remove(cbox.Tag as Device);
                        this.SelDevGroups.Remove(cbox.Tag as Device);
                    }
                }
                catch (Exception Ex) { Trace.WriteLine(Ex.Message); }
            }

            if (this.SelIDUs.Count == 0)
            {
                EnableDispIDUTxtBlocksContent(false);
                ResetAllCurrTxtBlocksContent();
                InitAllButtons(false);
            }
            else if (this.SelIDUs.Count == 1)
            {
                EnableDispIDUTxtBlocksContent(true);
                InitAllButtons(true);
            }
            else
            {
                // Multi-unit buttons are not touched here; each SelectIDU call moves the count by
                // at most one, so they keep the enabled state set when the count was one.
                ResetSingleIDUTxtBlocksContent();
                ResetMultiSelTxtBlocksContent("*");
                InitSingleIDUButtons(false);
                EnableDispIDUTxtBlocksContent(false);
            }
        }

        /// <summary>
        /// Clears every current-value block; the three shared blocks get an empty string rather
        /// than the * used while several units are selected.
        /// </summary>
        private void ResetAllCurrTxtBlocksContent()
        {
            ResetSingleIDUTxtBlocksContent();
            ResetMultiSelTxtBlocksContent("");
        }

        private void ResetMultiSelTxtBlocksContent(string content)
        {
            CurrIDUFanStatPresTxBlock.Text = content;
            CurrIDUBackWindTsorHeatAdjustTxBlock.Text = content;
            CurrIDUBackWindTsorCoolAdjustTxBlock.Text = content;
        }

        private void ResetSingleIDUTxtBlocksContent()
        {
            CurrIDUAddrTxBlock.Text = "";
            CurrFilterWashingTimeTxBlock.Text = "";
            CurrIDUHeatAreaProtTxBlock.Text = "";

        }

        /// <summary>
        /// True passes the live SelDevGroups dictionary to the host as its active target, false
        /// passes null; SelectIDU passes true only when exactly one unit is selected.
        /// </summary>
        private void EnableDispIDUTxtBlocksContent(bool isEnable)
        {
            if (isEnable)
            {
                _hostCmd.SetActiveCmd(this.SelDevGroups);
            }
            else
            {
                _hostCmd.SetActiveCmd(null);
            }
        }

        private void RefreshSystemsPanel()
        {
            SystemsPanel.Children.Clear();
            InitSystemsPanel();
        }



        /// <summary>
        /// Called from outside to show a value read back for the single selected unit; SelectIDU
        /// and SysCheckBox_Click clear it again when the selection changes.
        /// </summary>
        public void UpdateCurrProjectNOTxtBlockContent(string content)
        {
            CurrIDUAddrTxBlock.Text = content;
        }

        public void UpdateCurrIDUFilterWashingTimeTxBlockContent(string content)
        {
            CurrFilterWashingTimeTxBlock.Text = content;
        }

        public void UpdateCurrIDUHeatAreaProtTxBlockContent(string content)
        {
            CurrIDUHeatAreaProtTxBlock.Text = content;
        }

        public int GetSelIDUCount()
        {
            return _selIDUs.Count;
        }

        /// <summary>
        /// Writes only while exactly one unit is selected and the reply's address matches it; the
        /// text comes from that unit's group via GetDispValue. Replies for other units, or any
        /// reply during multi-selection, leave the block unchanged, so * stays.
        /// </summary>
        protected void UpdateMultiSelIDUsTxtBlockContent(TextBlock txtBlock, int devAddr, int paramIndex)
        {
            if (_selIDUs.Count == 1)
            {
                // Shift binds tighter than &, so this is (devAddr >> 8) & 0xff: 0x0321 gives group
                // 3 and address 0x21.
                int groupNo = devAddr >> 8 & 0xff;
                int ipAddr = devAddr & 0xff;
                if (_selIDUs[0].DevInfo.GroupNO == groupNo && _selIDUs[0].DevInfo.IpAddress == ipAddr)
                {
                    txtBlock.Text = _selDevGroups[_selIDUs[0]].GetDispValue(ipAddr, paramIndex);
                }
            }
        }

        public void UpdateCurrIDUFanStaticPresTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrIDUFanStatPresTxBlock, devAddr, paramIndex);
        }

        public void UpdateCurrIDUIntakeAirHeatingTSAdjValueTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrIDUBackWindTsorHeatAdjustTxBlock, devAddr, paramIndex);
        }

        public void UpdateCurrIDUIntakeAirCoolingTSAdjValueTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrIDUBackWindTsorCoolAdjustTxBlock, devAddr, paramIndex);
        }

        /// <summary>
        /// Runs only with exactly one unit, passing that unit and its group as a pair.
        /// </summary>
        private void IDUAddrBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelIDUs.Count == 1)
            {
                new SetIDUProjectNOCmd(new Tuple<Device, IDeviceGroupCallback>(SelDevGroups.First().Key, SelDevGroups.First().Value), this._iDeCmdCallback)
                {
                    Owner = this._hostCmd.Owner
                }.ExecuteEx(); ;
            }
        }

        /// <summary>
        /// Multi-unit commands receive the dialog's own selection dictionary, covering every ticked
        /// unit across all ticked groups.
        /// </summary>
        private void IDUFanStatPresBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetIDUFanStaticPresCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void IDUEnvTsorPosBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetIDUEnvTsorSamplePosCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        /// <summary>
        /// Single-unit buttons are enabled only while SelectIDU sees exactly one unit, so First()
        /// is that unit and its group.
        /// </summary>
        private void FilterWashingTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetIDUFilterWashingTimeCmd(new Tuple<Device, IDeviceGroupCallback>(SelDevGroups.First().Key, SelDevGroups.First().Value), this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void IDUHeatAreaProtBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetIDUHeatAreaProtCmd(new Tuple<Device, IDeviceGroupCallback>(SelDevGroups.First().Key, SelDevGroups.First().Value), this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void IDUPoweronStatusBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetIDUPowerOnModeCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void IDUBackWindTsorHeatAdjustBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetIDUBackWindTsorHeatAdjustValueCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void IDUBackWindTsorCoolAdjustBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetIDUBackWindTsorCoolAdjustValueCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void CancelFilterWashingBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetCancelFilterDirtyAlarmCmd(new Tuple<Device, IDeviceGroupCallback>(SelDevGroups.First().Key, SelDevGroups.First().Value), this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void DCNewFANStaticPressureBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetDCNewFANStaticPresCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void DoubleHeatBtn_Click(object sender, RoutedEventArgs e)
        {
            new SetDoubleHeatCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void ConstTempCtrlBtn_Click(object sender, RoutedEventArgs e)
        {
            new ConstTempCtrlCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }

        private void HighLowIDUModeBtn_Click(object sender, RoutedEventArgs e)
        {
            new HighLowIDUModeCmd(this.SelDevGroups, this._iDeCmdCallback)
            {
                Owner = this._hostCmd.Owner
            }.ExecuteEx();
        }
    }
}
