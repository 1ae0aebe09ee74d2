/*
 * Backs a WPF window that lists each outdoor-unit group as a checkbox and runs single-system
 * setting commands on the chosen group. The constructor reads the device tree from the command
 * callback, builds the checkboxes and starts with every button disabled. Each checkbox click
 * updates SelDeviceGroups, and the selection count then decides what is passed to the host
 * command's SetActiveCmd and whether the single-system buttons are enabled. Button handlers open a
 * separate command for the one selected group, parented to the host command's owner window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// SK6SystemSettingsDlg.xaml 的交互逻辑
    /// </summary>
    public partial class SK6SystemSettingsDlg : Window
    {

        public bool EnableUpdateSingleSysContent
        {
            get
            {
                return _enableUpdateSingleSysContent;
            }
            set
            {
                _enableUpdateSingleSysContent = false;
            }
        }

        public List<IDeviceGroupCallback> SelDeviceGroups
        {
            get
            {
                return _iDeviceGroupCallbacks;
            }
        }

        /// <summary>
        /// Groups currently ticked, in tick order; SelDeviceGroups returns this same list instance,
        /// so callers see changes as they happen.
        /// </summary>
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();

        private Dictionary<Device, IDeviceGroupCallback> _selGroups = new Dictionary<Device, IDeviceGroupCallback>();
        public Dictionary<Device, IDeviceGroupCallback> SelGroups
        {
            get { return _selGroups; }
            set { _selGroups = value; }
        }

        #region [private defines]
        /// <summary>
        /// Keyed by group address, the same key stored in each checkbox's Tag and used to look the
        /// group back up on click.
        /// </summary>
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        private IDeCommandCallback _iDeCmdCallback;
        private bool _enableUpdateSingleSysContent;
        /// <summary>
        /// Command that opened this window; it receives the selection and supplies the Owner for
        /// child command dialogs.
        /// </summary>
        private SK6SystemSettingsCmd _hostCmd = null;
        #endregion

        public SK6SystemSettingsDlg(IDeCommandCallback iDeCmdCallback, SK6SystemSettingsCmd hostCmd)
        {
            InitializeComponent();
            this._iDeCmdCallback = iDeCmdCallback;
            this._deviceTreeData = _iDeCmdCallback.GetDevicesTreeData();
            this._hostCmd = hostCmd;

            // The tree data must already be loaded here, because the panel is built from it.
            InitSystemsPanel();
            //all disabled when opening the window and when no sys selected
            InitAllButtons(false);
        }

        private void InitAllButtons(bool isEnable)
        {
            InitSingleSysButtons(isEnable);
            InitMultiSysButtons(isEnable);
        }

        private void InitSingleSysButtons(bool isEnable)
        {
            this.ColdManualCKLCBtn.IsEnabled = isEnable;
            this.HeatManualCKLHBtn.IsEnabled = isEnable;
            this.FanEmergencyOperationModeBtn.IsEnabled = isEnable;
            this.CompEmergencyOperationModeBtn.IsEnabled = isEnable;
            this.ModuleEmergencyOperationModeBtn.IsEnabled = isEnable;
            this.HighFallFlagBtn.IsEnabled = isEnable;
            this.SysCTempModeSettingBtn.IsEnabled = isEnable;
            this.OduStaticPressureBtn.IsEnabled = isEnable;
        }

        private void InitMultiSysButtons(bool isEnable)
        {
            
        }

        private void MaskTopSecretPart(Visibility isVisible)
        {
            
        }

        /// <summary>
        /// Adds one 110-wide checkbox per ODU group in the dictionary's iteration order; groups of
        /// other categories get none, and a null tree leaves the panel empty.
        /// </summary>
        private void InitSystemsPanel()
        {
            if (this._deviceTreeData != null)
            {
                foreach (KeyValuePair<int, UIDeviceGroup> kvPair in this._deviceTreeData)
                {
                    if (kvPair.Value.DeviceGroupCat == DevGroupCat.ODU)
                    {
                        CheckBox cbox = new CheckBox();
                        cbox.Width = 110;
                        cbox.Content = kvPair.Value.Name; ;
                        cbox.Tag = kvPair.Key;
                        cbox.Click += new RoutedEventHandler(SysCheckBox_Click);
                        this.SystemsPanel.Children.Add(cbox);
                    }
                }
            }
        }


        //-----------------------------
        private void SysCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The cast uses as, so a non-checkbox source becomes null; SelectSys then skips the
            // list change but still re-evaluates the selection.
            CheckBox selectedCB = (e.Source as CheckBox);
            SelectSys(selectedCB);
        }

        private void SelectSys(CheckBox cbox)
        {
            if (cbox != null)
            {
                // Ticking adds the group found by the tag; unticking removes it only if it is
                // present.
                if (cbox.IsChecked == true)
                    this.SelDeviceGroups.Add(_deviceTreeData[(int)cbox.Tag]);
                else
                {
                    if (this.SelDeviceGroups.Contains(_deviceTreeData[(int)cbox.Tag]))
                        this.SelDeviceGroups.Remove(_deviceTreeData[(int)cbox.Tag]);
                }
            }
            // No selection: the host is passed null, displays are reset and every button is
            // disabled.
            if (SelDeviceGroups.Count == 0)
            {
                this.EnableDispSingleSysTxtBlocksContent(false);
                ResetAllCurrTxtBlocksContent();
                InitAllButtons(false);
                return;
            }
            // Exactly one selection: the host gets that group and all buttons are enabled.
            if (SelDeviceGroups.Count == 1)
            {
                this.EnableDispSingleSysTxtBlocksContent(true);
                InitAllButtons(true);
                return;
            }
            // Two or more: single-system displays are cleared, multi-selection displays get an
            // asterisk, single-system buttons are disabled and the host is passed null.
            this.ResetSingleSysTxtBlocksContent();
            this.ResetMultiSelCurrTxtBlocksContent("*");
            this.InitSingleSysButtons(false);
            this.EnableDispSingleSysTxtBlocksContent(false);
        }

        private void ResetAllCurrTxtBlocksContent()
        {
            this.ResetSingleSysTxtBlocksContent();
            this.ResetMultiSelCurrTxtBlocksContent("");
        }

        private void ResetMultiSelCurrTxtBlocksContent(string content)
        {
            
        }

        private void ResetSingleSysTxtBlocksContent()
        {
           
        }

        private void EnableDispSingleSysTxtBlocksContent(bool isEnable)
        {
            if (isEnable)
            {
                _hostCmd.SetActiveCmd(this.SelDeviceGroups);
            }
            else
            {
                _hostCmd.SetActiveCmd(null);
            }
        }


        /// <summary>
        /// Rebuilds the checkboxes from the tree data; the new boxes start unticked while
        /// SelDeviceGroups keeps its entries.
        /// </summary>
        private void RefreshSystemsPanel()
        {
            this.SystemsPanel.Children.Clear();
            InitSystemsPanel();
        }
        //================================
        // for Update
        //================================
        protected void UpdateMultiSelIDUsTxtBlockContent(TextBlock txtBlock, int devAddr, int paramIndex)
        {
            // Writes only when exactly one group is selected. devAddr packs the group address in
            // bits 8–15 and the sub-address in bits 0–7, so 0x0308 gives group 3, sub-address 8;
            // text is set only for sub-address 8 of the selected group.
            if (SelDeviceGroups.Count == (int)1)
            {
                int addr = (devAddr >> 8) & 0xFF;
                int subAddr = devAddr & 0xFF;

                if (SelDeviceGroups[0].Addr == addr && subAddr == 8)
                {
                    txtBlock.Text = SelDeviceGroups[0].GetDispValue(subAddr, paramIndex);
                }
            }

        }

        /// <summary>
        /// Like every button handler below, does nothing unless exactly one group is selected, then
        /// runs a new command for that group with the host command's Owner as parent.
        /// </summary>
        private void FanEmergencyOperationModeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelDeviceGroups.Count == 1)
                new FanEmergencyOperationModeCmd(this.SelDeviceGroups[0], this._iDeCmdCallback) { Owner = this._hostCmd.Owner }.ExecuteEx();
        }

        private void CompEmergencyOperationModeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelDeviceGroups.Count == 1)
                new CompEmergencyOperationModeCmd(this.SelDeviceGroups[0], this._iDeCmdCallback) { Owner = this._hostCmd.Owner }.ExecuteEx();
        }

        private void ModuleEmergencyOperationModeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelDeviceGroups.Count == 1)
                new ModuleEmergencyOperationModeCmd(this.SelDeviceGroups[0], this._iDeCmdCallback) { Owner = this._hostCmd.Owner }.ExecuteEx();
        }

        private void HighFallFlagBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelDeviceGroups.Count == 1)
                new HighFallFlagCmd(this.SelDeviceGroups[0], this._iDeCmdCallback) { Owner = this._hostCmd.Owner }.ExecuteEx();
        }

        /// <summary>
        /// Opens SysCTempModeSettingCmd, which sends its byte to this single group.
        /// </summary>
        private void SysCTempModeSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelDeviceGroups.Count == 1)
                new SysCTempModeSettingCmd(this.SelDeviceGroups[0], this._iDeCmdCallback) { Owner = this._hostCmd.Owner }.ExecuteEx();
        }

        private void ColdManualCKLCBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelDeviceGroups.Count == 1)
                new ColdManualCKLCCmd(this.SelDeviceGroups[0], this._iDeCmdCallback) { Owner = this._hostCmd.Owner }.ExecuteEx();
        }

        private void HeatManualCKLHBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelDeviceGroups.Count == 1)
                new HeatManualCKLHCmd(this.SelDeviceGroups[0], this._iDeCmdCallback) { Owner = this._hostCmd.Owner }.ExecuteEx();
        }

        private void OduStaticPressureBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelDeviceGroups.Count == 1)
                new OduStaticPressureCmd(this.SelDeviceGroups[0], this._iDeCmdCallback) { Owner = this._hostCmd.Owner }.ExecuteEx();
        }

  
    }
}
