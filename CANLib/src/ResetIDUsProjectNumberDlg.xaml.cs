/*
 * Lists every ODU group from the device tree as a checkbox and keeps the checked groups in
 * SelDeviceGroups. The number of checked groups drives the dialog state. With none checked, the
 * host command is cleared and the reset button is disabled. With exactly one, the group list is
 * handed to the host command as active and the buttons are enabled. With more than one, the host
 * command is cleared again. The reset button passes the selected groups to a ClearIDUAddressCmd.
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
    /// ResetIDUsProjectNumber.xaml µÄÊ¼þ´¦ÀíÂß¼­¡£
    /// </summary>
    ///
    public partial class ResetIDUsProjectNumberDlg : Window
    {
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        private IDeCommandCallback _iDeCmdCallback;

        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();
        private bool _enableUpdateSingleSysContent = false;

        public bool EnableUpdateSingleSysContent  //¿ª¹Ø¿ØÖÆ×Ô¶¯Ë¢ÐÂ
        {
            get { return _enableUpdateSingleSysContent; }
            set { _enableUpdateSingleSysContent = false; }
        }

        public List<IDeviceGroupCallback> SelDeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
        }

        private ResetIDUsProjectNumberCmd _hostCmd;

        public ResetIDUsProjectNumberDlg(IDeCommandCallback iDeCmdCallback, ResetIDUsProjectNumberCmd hostCmd)
        {
            // InitializeComponent must run first, because InitSystemsPanel and InitAllButtons use
            // SystemsPanel and ResetIDUAddrBtn, which it creates.
            this.InitializeComponent();        
            _iDeCmdCallback = iDeCmdCallback;
            _deviceTreeData = _iDeCmdCallback.GetDevicesTreeData();
            _hostCmd = hostCmd;

            InitSystemsPanel();

            // Nothing is checked yet, so the buttons start disabled.
            InitAllButtons(false);
        }

        private void InitAllButtons(bool isEnable)
        {
            InitSingleSysButtons(isEnable);
            InitMultiSysButtons(isEnable);
        }

        private void InitSingleSysButtons(bool isEnable)
        {

           
        }

        private void InitMultiSysButtons(bool isEnable)
        {
            ResetIDUAddrBtn.IsEnabled = isEnable;
        }

        private void MaskTopSecretPart(Visibility isVisible)
        {
        }

        private void InitSystemsPanel()
        { 
            if (_deviceTreeData != null)
            {
                foreach (KeyValuePair<int, UIDeviceGroup> pair in _deviceTreeData)
                {
                    // Only ODU groups get a checkbox; other categories in the tree are skipped.
                    if (pair.Value.DeviceGroupCat == DevGroupCat.ODU)
                    {
                        CheckBox cb = new CheckBox();
                        cb.Width = 110;
                        cb.Content = pair.Value.Name;
                        // The tree key is stored in Tag so SelectSys can look the group up again.
                        cb.Tag = pair.Key;
                        cb.Click += new RoutedEventHandler(this.SysCheckBox_Click);
                        this.SystemsPanel.Children.Add(cb);
                    }
                }// end for
            }//end if
        }

        private void SysCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // If the source is not a CheckBox, cbox is null and SelectSys only re-evaluates the
            // selection count.
            CheckBox cbox = e.Source as CheckBox;
            SelectSys(cbox);
        }

        private void SelectSys(CheckBox cbox)
        {
            if (cbox != null)
            {
                // IsChecked is a nullable bool, so only an explicit true counts as checked.
                if (true == cbox.IsChecked)
                {
                    this.SelDeviceGroups.Add(_deviceTreeData[(int)cbox.Tag]);
                }
                else
                {
                    if (SelDeviceGroups.Contains(_deviceTreeData[(int)cbox.Tag]))
                    {
                        this.SelDeviceGroups.Remove(_deviceTreeData[(int)cbox.Tag]);
                    }
                }
            }

            // Each click changes the count by one. Going from none to two therefore passes through
            // one, which enables ResetIDUAddrBtn, and only a count of zero disables it again.
            if (SelDeviceGroups.Count == 0)
            {
                EnableDispSingleSysTxtBlocksContent(false);
                ResetAllCurrTxtBlocksContent();

                InitAllButtons(false);
            }
            else if (SelDeviceGroups.Count == 1)
            {
                EnableDispSingleSysTxtBlocksContent(true);

                InitAllButtons(true);
            }
            else
            {
                // With several systems selected, the single-system content is reset and "*" is
                // passed for the multi-select content.
                ResetSingleSysTxtBlocksContent();
                ResetMultiSelCurrTxtBlocksContent("*");

                InitSingleSysButtons(false);
                // Passing false here clears the host's active command, so per-system updates stop
                // while more than one system is selected.
                EnableDispSingleSysTxtBlocksContent(false);

            }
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

        /// <summary>
        /// True registers the host command with the current selection, and false clears it.
        /// </summary>
        private void EnableDispSingleSysTxtBlocksContent(bool isEnable)
        {
            if (isEnable)
            {
                this._hostCmd.SetActiveCmd(this.SelDeviceGroups);	
            }
            else
            {
                this._hostCmd.SetActiveCmd(null);
            }																																								
        }

        private void RefreshSystemsPanel()
        {
            // The rebuilt checkboxes start unchecked, but SelDeviceGroups keeps whatever it
            // already holds.
            this.SystemsPanel.Children.Clear();
            this.InitSystemsPanel();
        }

        /// <summary>
        /// The text block is updated only when exactly one system is selected. The address must
        /// match that system's Addr in the high byte and be 8 in the low byte. Example: 0x0508 with
        /// a selected group whose Addr is 5 reads device 8 of that group.
        /// </summary>
        protected void UpdateMultiSelIDUsTxtBlockContent(TextBlock txtBlock, int devAddr, int paramIndex)
        {
            if (SelDeviceGroups.Count == 1)
            {
                int deGroupAddr = (devAddr >> 8 & 0xFF);

                int devAddrTmp = (devAddr & 0xFF);

                if (SelDeviceGroups[0].Addr == deGroupAddr && devAddrTmp == 8)
                {
                    txtBlock.Text = SelDeviceGroups[0].GetDispValue(devAddrTmp, paramIndex);
                }
            }
        }

       

        private void ResetIDUAddrBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelDeviceGroups.Count != 0)
            {
                // The live SelDeviceGroups list is handed over, not a copy, and the new command
                // inherits the host's Owner window.
                ClearIDUAddressCmd cmd = new ClearIDUAddressCmd(SelDeviceGroups, this._iDeCmdCallback);
                cmd.Owner = _hostCmd.Owner;
                cmd.ExecuteEx();
            }
        }
    }
}
