/*
 * Shows a menu of setting buttons. Each click builds a new setting command with the shared
 * callback, gives it the owner window of the host IDUSettingsCmd and runs it through ExecuteEx. No
 * state passes between these commands, and repeated clicks never reuse an earlier instance. The
 * dialog itself keeps only the callback and the host command.
 */
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace P7ELib
{
    /// <summary>
    /// IDUSettingsDlg.xaml interactive logic
    /// </summary>
    public partial class IDUSettingsDlg : Window
    {
        /// <summary>
        /// Handed unchanged to every setting command this dialog creates.
        /// </summary>
        private IDeCommandCallback _iDeCmdCallback;
        /// <summary>
        /// Kept only so its Owner can be read at click time. Sub-commands are then owned by the
        /// same window as this dialog, not by the dialog.
        /// </summary>
        private IDUSettingsCmd _hostCmd;

        public IDUSettingsDlg(IDeCommandCallback iDeCmdCallback, IDUSettingsCmd hostCmd)
        {
            // Loads the XAML and connects the button Click events to the handlers below.
            InitializeComponent();
            this._iDeCmdCallback = iDeCmdCallback;
            this._hostCmd = hostCmd;
        }

        private void IDUTempCompensateBtn_Click(object sender, RoutedEventArgs e)
        {
            SetIDUTempCompensateCmd setIDUTempCompensateCmd = new SetIDUTempCompensateCmd(this._iDeCmdCallback);
            // The owner is read on each click, so it reflects the host's Owner at that moment.
            setIDUTempCompensateCmd.Owner = this._hostCmd.Owner;
            setIDUTempCompensateCmd.ExecuteEx();
        }

        private void IDemandBtn_Click(object sender, RoutedEventArgs e)
        {
            SetIDemandCmd setIDemandCmd = new SetIDemandCmd(this._iDeCmdCallback);
            setIDemandCmd.Owner = this._hostCmd.Owner;
            setIDemandCmd.ExecuteEx();
        }

        private void CleaningBtn_Click(object sender, RoutedEventArgs e)
        {
            SetCleaningCmd setCleaningCmd = new SetCleaningCmd(this._iDeCmdCallback);
            setCleaningCmd.Owner = this._hostCmd.Owner;
            setCleaningCmd.ExecuteEx();
        }

        private void ColdEsavingBtn_Click(object sender, RoutedEventArgs e)
        {
            SetColdEsavingCmd setColdEsavingCmd = new SetColdEsavingCmd(this._iDeCmdCallback);
            setColdEsavingCmd.Owner = this._hostCmd.Owner;
            setColdEsavingCmd.ExecuteEx();
        }

        private void MemoryOnoffBtn_Click(object sender, RoutedEventArgs e)
        {
            SetMemoryOnoffCmd setMemoryOnoffCmd = new SetMemoryOnoffCmd(this._iDeCmdCallback);
            setMemoryOnoffCmd.Owner = this._hostCmd.Owner;
            setMemoryOnoffCmd.ExecuteEx();
        }

        private void AddressBtn_Click(object sender, RoutedEventArgs e)
        {
            SetAddressCmd setAddressCmd = new SetAddressCmd(this._iDeCmdCallback);
            setAddressCmd.Owner = this._hostCmd.Owner;
            setAddressCmd.ExecuteEx();
        }

        private void ShieldLackFluorideBtn_Click(object sender, RoutedEventArgs e)
        {
            SetShieldLackFluorideCmd setShieldLackFluorideCmd = new SetShieldLackFluorideCmd(this._iDeCmdCallback);
            setShieldLackFluorideCmd.Owner = this._hostCmd.Owner;
            setShieldLackFluorideCmd.ExecuteEx();
        }

        private void AccessControlBtn_Click(object sender, RoutedEventArgs e)
        {
            SetAccessControlCmd setAccessControlCmd = new SetAccessControlCmd(this._iDeCmdCallback);
            setAccessControlCmd.Owner = this._hostCmd.Owner;
            setAccessControlCmd.ExecuteEx();
        }

        private void EnvironmentalTempSelBtn_Click(object sender, RoutedEventArgs e)
        {
            SetEnvironmentalTempSelCmd setEnvironmentalTempSelCmd = new SetEnvironmentalTempSelCmd(this._iDeCmdCallback);
            setEnvironmentalTempSelCmd.Owner = this._hostCmd.Owner;
            setEnvironmentalTempSelCmd.ExecuteEx();
        }

        private void IDUFanWasteheatBtn_Click(object sender, RoutedEventArgs e)
        {
            SetIDUFanWasteheatCmd setIDUFanWasteheatCmd = new SetIDUFanWasteheatCmd(this._iDeCmdCallback);
            setIDUFanWasteheatCmd.Owner = this._hostCmd.Owner;
            setIDUFanWasteheatCmd.ExecuteEx();
        }

        private void LowPowerConsumptionBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLowPowerConsumptionCmd setLowPowerConsumptionCmd = new SetLowPowerConsumptionCmd(this._iDeCmdCallback);
            setLowPowerConsumptionCmd.Owner = this._hostCmd.Owner;
            setLowPowerConsumptionCmd.ExecuteEx();
        }

        private void ForcedDefrostingBtn_Click(object sender, RoutedEventArgs e)
        {
            SetForcedDefrostingCmd setForcedDefrostingCmd = new SetForcedDefrostingCmd(this._iDeCmdCallback);
            setForcedDefrostingCmd.Owner = this._hostCmd.Owner;
            setForcedDefrostingCmd.ExecuteEx();
        }

        private void IDUFanLevelModeBtn_Click(object sender, RoutedEventArgs e)
        {
            SetIDUFanLevelModeCmd setIDUFanLevelModeCmd = new SetIDUFanLevelModeCmd(this._iDeCmdCallback);
            setIDUFanLevelModeCmd.Owner = this._hostCmd.Owner;
            setIDUFanLevelModeCmd.ExecuteEx();
        }

        private void CoolHeatModeBtn_Click(object sender, RoutedEventArgs e)
        {
            SetCoolHeatModeCmd setCoolHeatModeCmd = new SetCoolHeatModeCmd(this._iDeCmdCallback);
            setCoolHeatModeCmd.Owner = this._hostCmd.Owner;
            setCoolHeatModeCmd.ExecuteEx();
        }
    }
}
