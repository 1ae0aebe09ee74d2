/*
 * Lets the user select ODU device groups with check boxes and run settings commands on that
 * selection. The constructor takes the device tree from the command callback, hooks every group's
 * clock event, adds one check box per ODU group and disables all buttons. Each check box click
 * updates SelDeviceGroups. SelectSys then picks one of three states (none, one or several
 * selected), which sets the buttons, clears or stars the current-value text blocks and tells the
 * host command which groups are active. Each button handler builds a command for the selection,
 * hands it the host's Owner and calls ExecuteEx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using InterfaceLib;


namespace CANLib
{
    /// <summary>
    /// SystemSettingsDlg.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingsDlg : Window
    {
        /// <summary>
        /// Device groups keyed by int, taken once in the constructor; each check box stores its
        /// group's key in Tag so SelectSys can find the group again.
        /// </summary>
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        private IDeCommandCallback _iDeCmdCallback;

        private bool _enableUpdateSingleSysContent = false;
        public bool EnableUpdateSingleSysContent
        {
            get { return _enableUpdateSingleSysContent; }
            set { _enableUpdateSingleSysContent = false; }
        }
        private SystemSettingsCmd _hostCmd;

        /// <summary>
        /// The groups currently ticked, in the order they were ticked. SelDeviceGroups exposes this
        /// same list, so outside code that changes it also changes what the handlers act on.
        /// </summary>
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();
        public List<IDeviceGroupCallback> SelDeviceGroups { get { return _iDeviceGroupCallbacks; }}
        /// <summary>
        /// Set when any group has Addr 127; only then does SelectSys show or hide
        /// CurrIDUClockTxBlock as the selection changes.
        /// </summary>
        private bool _isCan1 = false;
        /// <summary>
        /// Shared handler for every group's ClockUpdated, so the clock text shows whichever group
        /// raised the event last. BeginInvoke queues the change on the window's dispatcher, because
        /// WPF controls may only be touched from that thread, and the method returns before the
        /// text is set.
        /// </summary>
        public void _updateClock(object sender, ClockUpdateEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                delegate()
                {
                    CurrIDUClockTxBlock.Text = e.TimeString;
                    CurrIDUClockTxBlock.ToolTip = CurrIDUClockTxBlock.Text;
                }
                ));
        }
        public SystemSettingsDlg(IDeCommandCallback iDeCmdCallback, SystemSettingsCmd hostCmd)
        {
            InitializeComponent();

            _iDeCmdCallback = iDeCmdCallback;
            _deviceTreeData = _iDeCmdCallback.GetDevicesTreeData();

            foreach (UIDeviceGroup dGroup in _deviceTreeData.Values)
            {
                dGroup.ClockUpdated += new EventHandler<ClockUpdateEventArgs>(_updateClock);
                // Every group gets the clock handler, ODU or not; a group with Addr 127 also sets
                // _isCan1 and makes the clock box visible.
                if (dGroup.Addr == 127)
                {
                    //Produce B的设置时间功能对Produce A无效，因此暂时屏蔽Produce A的所有设置时间相关功能
                    _isCan1 = true;
                    CurrIDUClockTb.Visibility = System.Windows.Visibility.Visible;
                }
            }
            _hostCmd = hostCmd;


            InitSystemsPanel();

            // Nothing is selected yet, so every button starts disabled; SelectSys enables them
            // once a box is ticked.
            InitAllButtons(false);
        }
        /// <summary>
        /// The single-system set is for one group only. The multi-system set stays enabled when
        /// several groups are selected.
        /// </summary>
        private void InitAllButtons(bool isEnable)
        {
            InitSingleSysButtons(isEnable);

            InitMultiSysButtons(isEnable);
        }
        private void InitSingleSysButtons(bool isEnable)
        {
            
            RefCallbackBtn.IsEnabled = isEnable;
            VacBtn.IsEnabled = isEnable;
            RefPerfusionBtn.IsEnabled = isEnable;

            OutdoorTempAtLowPressBtn.IsEnabled = isEnable;
            ForcedThawBtn.IsEnabled = isEnable;
            MasterIDUSetBtn.IsEnabled = isEnable;

            DecryptBtn.IsEnabled = isEnable;
            EmptierSwitchBtn.IsEnabled = isEnable;
        }

        private void InitMultiSysButtons(bool isEnable)
        {
            //多功能设置
            CapRationUpLimitBtn.IsEnabled = isEnable;
            IDUTempUnitBtn.IsEnabled = isEnable;
            // EliminateErrorBtn sits in this set, so it stays enabled with several groups
            // selected, but its handler only acts when exactly one is selected.
            EliminateErrorBtn.IsEnabled = isEnable;
            ConditionBtn.IsEnabled = isEnable;
            QuietModeBtn.IsEnabled = isEnable;
            PowerSavingModeBtn.IsEnabled = isEnable;
            CapUpLimitBtn.IsEnabled = isEnable;
            ThawKBtn.IsEnabled = isEnable;
            IDUMemModeBtn.IsEnabled = isEnable;
            IDUClockBtn.IsEnabled = isEnable;
        }

        private void MaskTopSecretPart(Visibility isVisible)
        {
        }


        /// <summary>
        /// Adds a check box for each ODU group in the dictionary's enumeration order. Tag holds the
        /// dictionary key, not the group's Addr, and each box's Click goes to SysCheckBox_Click.
        /// </summary>
        private void InitSystemsPanel()
        {
            if (_deviceTreeData != null)
            {
                foreach (var kvItem in _deviceTreeData)
                {
                    if (kvItem.Value.DeviceGroupCat == DevGroupCat.ODU)
                    {
                        CheckBox cbox = new CheckBox();
                        cbox.Width = 110;
                        cbox.Content = kvItem.Value.Name;
                        cbox.Tag = kvItem.Key;
                        cbox.Click += new RoutedEventHandler(SysCheckBox_Click);
                        SystemsPanel.Children.Add(cbox);
                    }
                }
            }
        }

        private void SysCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // A source that is not a CheckBox gives null; SelectSys then skips the list update but
            // still applies the state for the current count.
            CheckBox selCbox = e.Source as CheckBox;

            SelectSys(selCbox);
        }
        /// <summary>
        /// Updates the selection from one check box, then applies the state for the new count. None
        /// clears everything and disables all buttons; one enables all buttons and activates the
        /// group on the host. Several leaves only the multi-system buttons usable and shows "*" in
        /// the shared text blocks. Example: ticking A then B gives count 2, so the single-system
        /// buttons go off and the multi-system ones keep the enabled state they got at count 1.
        /// </summary>
        private void SelectSys(CheckBox cbox)
        {            
            if (cbox != null)
            {                
                if (cbox.IsChecked == true)
                {
                    SelDeviceGroups.Add(_deviceTreeData[(int)cbox.Tag]);                   
                }

                else
                {
                    if (SelDeviceGroups.Contains(_deviceTreeData[(int)cbox.Tag]))
                    {
                        SelDeviceGroups.Remove(_deviceTreeData[(int)cbox.Tag]);                       
                    }
                }
            }

            if (SelDeviceGroups.Count == 0)
            {
                EnableDispSingleSysTxtBlocksContent(false);
                ResetAllCurrTxtBlocksContent();
                InitAllButtons(false);

                // The clock text is cleared only in this branch; the next ClockUpdated fills it
                // again.
                CurrIDUClockTxBlock.Text = "";
                if (_isCan1)
                {
                    CurrIDUClockTxBlock.Visibility = Visibility.Hidden;
                }
            }
            else if (SelDeviceGroups.Count == 1)
            {
                // The host is told about the single group before the buttons are enabled. The
                // current-value text blocks are not cleared here; the public Update methods fill
                // them.
                EnableDispSingleSysTxtBlocksContent(true);
                InitAllButtons(true);
                if (_isCan1)
                {
                    CurrIDUClockTxBlock.Visibility = Visibility.Visible;
                }
            }
            else
            {             
                // With several groups no single value applies, so the single-system blocks are
                // blanked, the multi-system ones show "*", and the host is told no group is
                // active.
                ResetSingleSysTxtBlocksContent();
                ResetMultiSelCurrTxtBlocksContent("*");
                
                InitSingleSysButtons(false);

                EnableDispSingleSysTxtBlocksContent(false);
            }
        }
        
        public void UpdateCurrVacModeTxBlockContent(string content)
        {
            CurrVacModeTxBlock.Text = content;
        }
        public void UpdateCurrRefPerfusionModeTxBlockContent(string content)
        {
            CurrRefPerfusionModeTxBlock.Text = content;
        }

        
        public void UpdateCurrMasterIDUTxBlockContent(string content)
        {
            CurrMasterIDUTxBlock.Text = content;
        }

        public void UpdateCurrForcedThawTxBlockTxBlockContent(string content)
        {
            CurrForcedThawTxBlock.Text = content;
        }

        /// <summary>
        /// Splits devAddr into its high byte (addr1) and low byte (addr2) and writes the block only
        /// when exactly one group is selected, its Addr equals addr1 and addr2 is 8. This keeps "*"
        /// in place while several groups are selected. Example: devAddr 0x0308 gives addr1 3 and
        /// addr2 8, and updates the block only if the selected group's Addr is 3.
        /// </summary>
        protected void UpdateMultiSelIDUsTxtBlockContent(TextBlock txtBlock, int devAddr, int paramIndex)
        {
            if (SelDeviceGroups.Count == 1)
            {
                int addr1 = (devAddr >> 8) & 0xff;
                int addr2 = (devAddr & 0xff);
                if (SelDeviceGroups[0].Addr == addr1 && addr2 == 8)
                {
                    txtBlock.Text = SelDeviceGroups[0].GetDispValue(addr2, paramIndex);
                }
            }
        }
        public void UpdateCurrMaxIDUToODUCapRatioTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrCapRationUpLimitTxBlock, devAddr, paramIndex);
        }

        public void UpdateCurrSysConditionTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrConditionTxBlock, devAddr, paramIndex);
        }

        public void UpdateCurrSysSilenceModeTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrQuietModeTxBlock, devAddr, paramIndex);
        }

        public void UpdateCurrSysSEModeTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrPowerSavingModeTxBlock, devAddr, paramIndex);
        }

        public void UpdateCurrSysSECapTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrCapUpLimitTxBlock, devAddr, paramIndex);
        }

        public void UpdateCurrSysThawCycleKTxBlockContent(int devAddr, int paramIndex)
        {
            UpdateMultiSelIDUsTxtBlockContent(CurrThawCycleTxBlock, devAddr, paramIndex);
        }

        /// <summary>
        /// Handlers come in two kinds: those checking Count != 0 pass the whole list to a
        /// multi-group command, and those checking Count == 1 pass SelDeviceGroups[0]. Either way a
        /// click with nothing selected does nothing, and the command gets the host command's Owner
        /// before ExecuteEx.
        /// </summary>
        private void ConditionBtn_Click(object sender, RoutedEventArgs e)
        {            
            if (SelDeviceGroups.Count != 0)
            {                             
                SetDevGroupHeatModeCmd cmd = new SetDevGroupHeatModeCmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        /// <summary>
        /// Rebuilds the check boxes from _deviceTreeData; the new boxes start unchecked while
        /// SelDeviceGroups keeps its contents.
        /// </summary>
        private void RefreshSystemsPanel()
        {
            SystemsPanel.Children.Clear();
            InitSystemsPanel();
        }

        /// <summary>
        /// Used when the selection becomes empty: both sets of current-value blocks are cleared,
        /// the multi-system ones with an empty string rather than "*".
        /// </summary>
        private void ResetAllCurrTxtBlocksContent()
        {
            ResetSingleSysTxtBlocksContent();
            ResetMultiSelCurrTxtBlocksContent("");
        }

        private void ResetMultiSelCurrTxtBlocksContent(string content)
        {
            CurrCapRationUpLimitTxBlock.Text = content;
            CurrConditionTxBlock.Text = content;
            CurrQuietModeTxBlock.Text = content;
            CurrPowerSavingModeTxBlock.Text = content;
            CurrCapUpLimitTxBlock.Text = content;
            CurrThawCycleTxBlock.Text = content;           
        }

        private void ResetSingleSysTxtBlocksContent()
        {
            CurrVacModeTxBlock.Text = "";
            CurrRefPerfusionModeTxBlock.Text = "";        

            CurrForcedThawTxBlock.Text = "";
        }

        /// <summary>
        /// Passes the live selection list to the host, or null when no single group applies; the
        /// text blocks are not touched here.
        /// </summary>
        private void EnableDispSingleSysTxtBlocksContent(bool isEnable)
        {
            if (isEnable)
            {           
                _hostCmd.SetActiveCmd(SelDeviceGroups);
            }
            else
            {
                _hostCmd.SetActiveCmd(null);
            }
        }

        private void QuietModeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {
                SetODUSilenceModeCmd cmd = new SetODUSilenceModeCmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void PowerSavingModeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {                
                SetEnergySavingModeCmd cmd = new SetEnergySavingModeCmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void CapUpLimitBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {
                SysPowerSavingCapForcedLimitCmd cmd = new SysPowerSavingCapForcedLimitCmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void ForcedThawBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count == 1)
            {
                ForceThawPdCmd cmd = new ForceThawPdCmd(SelDeviceGroups[0], _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void MasterIDUSetBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count == 1)
            {
                SetMasterIDUCmd cmd = new SetMasterIDUCmd(SelDeviceGroups[0], _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void IDUMemModeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {
                SetIDUPowerOffMemoryModeCmd cmd = new SetIDUPowerOffMemoryModeCmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void IDUClockBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {
                SetAllIDUsClockCmd cmd = new SetAllIDUsClockCmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void RefCallbackBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count == 1)
            {
                // Unlike the other commands, this one also receives the host command's current
                // debug mode.
                ReclaimRefrigerantCmd cmd = new ReclaimRefrigerantCmd(SelDeviceGroups[0], _iDeCmdCallback, _hostCmd.CurrDebugMode);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void VacBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count == 1)
            {
                SetVaccumizeModeCmd cmd = new SetVaccumizeModeCmd(SelDeviceGroups[0], _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void RefPerfusionBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count == 1)
            {
                RefPerfusionCmd cmd = new RefPerfusionCmd(SelDeviceGroups[0], _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void CapRationUpLimitBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {
                ODUCapacityConfigCmd cmd = new ODUCapacityConfigCmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void IDUTempUnitBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {
                IDUUnitSwitchCmd cmd = new IDUUnitSwitchCmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void OutdoorTempAtLowPressBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count == 1)
            {
                OutdoorTempForIDUAtLowPressCmd cmd = new OutdoorTempForIDUAtLowPressCmd(SelDeviceGroups[0], _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void EliminateErrorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count == 1)
            {
                EliminateErrorCmd cmd = new EliminateErrorCmd(SelDeviceGroups[0], _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void ThawKBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {
                SetThawCycleK1Cmd cmd = new SetThawCycleK1Cmd(SelDeviceGroups, _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }

        private void DecryptBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only clears the static isDecrypting flag on PowerOnPasswordDlg; no command is
            // created and the selection is not used.
            PowerOnPasswordDlg.isDecrypting = false;
        }

        private void EmptierSwitchBtn_Click(object sender, RoutedEventArgs e)
        {
            // Checks Count != 0 but passes only SelDeviceGroups[0]. EmptierSwitchBtn belongs to
            // the single-system set, so it is disabled whenever more than one group is selected.
            if (SelDeviceGroups.Count != 0)
            {
                EmptierSwitchCmd cmd = new EmptierSwitchCmd(SelDeviceGroups[0], _iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }
    }
}
