/*
 * Opens the system settings dialog modally and feeds it live parameter values for the selected
 * outdoor-unit groups. SetActiveCmd fills ParamIndexsNeed with keys that combine each group's
 * address with parameter indices and passes this command to the callback's SetActiveCmd, or passes
 * null when given null. Incoming values arrive in UpdateValue, which picks a formatting rule by
 * parameter index and pushes the text into the matching dialog field. Once ShowDialog returns, the
 * dialog reference is cleared and the callback is passed null, so later values are ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using InterfaceLib;

namespace CANLib
{
    public class SystemSettingsCmd : DeCommandBase
    {
        #region [private defines]
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        /// <summary>
        /// Parameter indices added to a packed address in SetActiveCmd and matched against
        /// paramIndex in UpdateValue; _vacModeIndex and _forcedThawModeIndex share 8531, so one
        /// value drives both the vac-mode and forced-thaw fields.
        /// </summary>
        const int _IPLVEnterIndex = 8034;
        const int _IPLVRunningModeIndex = 8536;
        const int _refCallbackModeIndex = 8534;
        const int _vacModeIndex = 8531;
        const int _refPerfusionModeIndex = 8022;
        const int _forcedThawModeIndex = 8531;

        const int _OutdoorTempForIDUAtLowPressIndex = 8402;
        const int _maxIDUToODUCapRatioIndex = 4413;
        const int _sysConditionIndex = 8533;
        const int _sysSilenceModeIndex = 8532;
        const int _sysSEModeIndex = 4410;
        const int _sysThawCycleKIndex = 4411;
        const int _sysSECapIndex = 4414;

        const int _iduPowerOffMemModeIndex = 7960;
        const int _SetMasterIDUIndex = 7937;
        private SystemSettingsDlg _dlg;
        /// <summary>
        /// Sub-address combined with each group address for the per-group parameters; it starts at
        /// 8 and nothing shown changes it.
        /// </summary>
        private byte _masterODUAddr = 8;
        /// <summary>
        /// Last raw value received for index 8531; stays -1 until one arrives.
        /// </summary>
        private int _currDebugMode = -1;
        #endregion

        #region ICommand 成员
        public List<IDeviceGroupCallback> SelDeviceGroups
        {
            get
            {
                return _iDeviceGroupCallbacks;
            }
        }

        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();
        #endregion
        public byte MasterODUAddr { get { return _masterODUAddr; } }
        public int CurrDebugMode { get { return _currDebugMode; } }

        public SystemSettingsCmd(IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            this._deviceTreeData = deCmdCallback.GetDevicesTreeData();
        }

        public override void Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this._dlg = new SystemSettingsDlg(this._deCmdCallback, this);
            this._dlg.Owner = this.Owner;
            this._dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this._dlg.ShowInTaskbar = false;
            // ShowDialog blocks until the window closes; clearing _dlg afterwards makes
            // UpdateValue drop any late values.
            this._dlg.ShowDialog();
            this._dlg = null;
            _deCmdCallback.SetActiveCmd(null);
        }

        public void SetActiveCmd(List<IDeviceGroupCallback> devGroups)
        {
            if (devGroups != null)
            {
                // Rebuilt from scratch on each call, so deselected groups stop being requested.
                this.ParamIndexsNeed.Clear();
                foreach (IDeviceGroupCallback iDevGroupCallback in devGroups)
                {
                    // Key layout: group address in bits 24–31, sub-address in bits 16–23,
                    // parameter index in the low 16 bits. For group 3, (3 << 8) + 8 = 0x0308,
                    // shifted to 0x03080000, plus 8034 gives 0x03081F62; the ushort cast keeps
                    // only 16 bits before the shift.
                    int devAddr = ((ushort)((iDevGroupCallback.Addr << 8) + MasterODUAddr)) << 16;
                    ParamIndexsNeed.Add(devAddr + _IPLVEnterIndex);
                    ParamIndexsNeed.Add(devAddr + _IPLVRunningModeIndex);
                    ParamIndexsNeed.Add(devAddr + _refCallbackModeIndex);
                    ParamIndexsNeed.Add(devAddr + _vacModeIndex);
                    ParamIndexsNeed.Add(devAddr + _refPerfusionModeIndex);

                    ParamIndexsNeed.Add(devAddr + _OutdoorTempForIDUAtLowPressIndex);
                    ParamIndexsNeed.Add(devAddr + _maxIDUToODUCapRatioIndex);
                    ParamIndexsNeed.Add(devAddr + _sysConditionIndex);
                    ParamIndexsNeed.Add(devAddr + _sysSilenceModeIndex);
                    ParamIndexsNeed.Add(devAddr + _sysSEModeIndex);
                    ParamIndexsNeed.Add(devAddr + _sysSECapIndex);
                    ParamIndexsNeed.Add(devAddr + _sysThawCycleKIndex);

                    ParamIndexsNeed.Add(devAddr + _iduPowerOffMemModeIndex);
                    // Requests the master-IDU flag from sub-addresses 32 through 111, 80 keys, so
                    // each group adds 93 keys in all.
                    for (int i = 32; i < 112; ++i)
                    {
                        int devSubAddr = ((ushort)((iDevGroupCallback.Addr << 8) + i)) << 16;
                        ParamIndexsNeed.Add(devSubAddr + _SetMasterIDUIndex);
                    }
                }
                // The callback is given this command once, after keys for all groups are built.
                _deCmdCallback.SetActiveCmd(this);
            }
            else
            {
                _deCmdCallback.SetActiveCmd(null);
            }
        }

        public override void UpdateValue<T>(int devAddr, int paramIndex, T val)
        {
            if (_dlg != null)
            {
                // The group is found from bits 8–15 of devAddr; a null entry skips the update.
                IDeviceGroupCallback dt = _deviceTreeData[(int)(((devAddr >> 8) & 0xff))];
                if (dt != null)
                {
                    int subAddr = (devAddr & 0xff);
                    string str = dt.GetDispValue(subAddr, paramIndex);
                    switch (paramIndex)
                    {
                        case _forcedThawModeIndex:
                            // Raw value 4 shows as Enter in the vac-mode field and anything else
                            // as Exit; the same value then shows as Enter for forced thaw only
                            // when it is 9.
                            _currDebugMode = Convert.ToInt32(val);
                            if ((Convert.ToInt32(val)) == 4)
                                str = CAN.DevCmdCallback.FindResource("Enter");
                            else
                                str = CAN.DevCmdCallback.FindResource("Exit");
                            _dlg.UpdateCurrVacModeTxBlockContent(str);

                            if ((Convert.ToInt32(val)) == 9)
                                str = CAN.DevCmdCallback.FindResource("Enter");
                            else
                                str = CAN.DevCmdCallback.FindResource("No");
                            _dlg.UpdateCurrForcedThawTxBlockTxBlockContent(str);
                            break;
                        case _refPerfusionModeIndex:
                            _dlg.UpdateCurrRefPerfusionModeTxBlockContent(str);
                            break;
                        case _SetMasterIDUIndex:
                            // Only a true flag writes: the IDU resource text plus that
                            // sub-address's display value for parameter 4112, so the last
                            // sub-address reporting true wins.
                            if (Convert.ToBoolean(val))
                            {
                                int subAddr2 = (devAddr & 0xff);
                                str = CAN.DevCmdCallback.FindResource("IDU") + dt.GetDispValue(subAddr2, 4112);
                                _dlg.UpdateCurrMasterIDUTxBlockContent(str);
                            }
                            break;
                        // These cases pass address and index on and the dialog formats the value;
                        // indices with no case, such as the IPLV ones, leave the dialog unchanged.
                        case _maxIDUToODUCapRatioIndex:
                            _dlg.UpdateCurrMaxIDUToODUCapRatioTxBlockContent(devAddr, paramIndex);
                            break;
                        case _sysConditionIndex:
                            _dlg.UpdateCurrSysConditionTxBlockContent(devAddr, paramIndex);
                            break;
                        case _sysSilenceModeIndex:
                            _dlg.UpdateCurrSysSilenceModeTxBlockContent(devAddr, paramIndex);
                            break;
                        case _sysSEModeIndex:
                            _dlg.UpdateCurrSysSEModeTxBlockContent(devAddr, paramIndex);
                            break;
                        case _sysSECapIndex:
                            _dlg.UpdateCurrSysSECapTxBlockContent(devAddr, paramIndex);
                            break;
                        case _sysThawCycleKIndex:
                            _dlg.UpdateCurrSysThawCycleKTxBlockContent(devAddr, paramIndex);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
