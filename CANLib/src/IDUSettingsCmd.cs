/*
 * Command that opens a modal settings dialog and, while it is open, feeds it current parameter
 * values. SetActiveCmd requests ten parameter indexes for each selected device and makes this the
 * active command. UpdateValue passes six of those values to dialog fields, and only when exactly
 * one unit is selected. Execute clears the active command after the dialog closes.
 */
using System;
using System.Collections.Generic;

using InterfaceLib;

namespace CANLib
{
    public class IDUSettingsCmd : DeCommandBase
    {
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;

        private const int _devProjectNOAddr = 0x01010;

        /// <summary>
        /// Each constant is a parameter index; SetActiveCmd adds it to the device's packed address
        /// to form the requested index.
        /// </summary>
        private const int _iduCapAdjustPos = 0x2107;

        private const int _iduHearAreaProtPos = 0x210A;

        private const int _iduFilterWashingTimePos = 0x210B;

        private const int _iduFanStaticPres = 0x2110;

        private const int _iduEnvTempSamplePos = 0x210C;

        private const int _iduIntakeAirHeatingTSAdjPos = 0x2109;

        private const int _iduIntakeAirCoolingTSAdjValue = 0x2108;

        private const int _iduCeilingUnitSetupPos = 0x1F19;

        private const int _iduPoweronStatusIndex = 0x1F18;

        protected List<Device> _idus = new List<Device>();

        private IDUSettingsDlg _dlg = null;
        public IDUSettingsCmd(IDeCommandCallback deCmdCallback) : base(deCmdCallback) 
        {
            // The device tree is taken once here and used by UpdateValue to find the group of each
            // incoming value.
            _deviceTreeData = deCmdCallback.GetDevicesTreeData();
        }

        public override void Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            _dlg = new IDUSettingsDlg(_deCmdCallback, this);
            _dlg.Owner = Owner;
            _dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            _dlg.ShowInTaskbar = false;
            // ShowDialog blocks. _dlg is set only while the dialog is open, so values that arrive
            // before or after that are dropped.
            _dlg.ShowDialog();
            _dlg = null;

            // Clearing the active command after the dialog closes stops this command from being
            // fed more values.
            _deCmdCallback.SetActiveCmd(null);
        }

        public void SetActiveCmd(Dictionary<Device, IDeviceGroupCallback> devGroups)
        {
            if (devGroups != null)
            {
                // Earlier requests are cleared, so a new selection replaces them instead of adding
                // to them.
                ParamIndexsNeed.Clear();
                foreach (KeyValuePair<Device, IDeviceGroupCallback> e in devGroups)
                {
                    // Group 1, IP 3 gives 0x01030000, so the fan static pressure request is
                    // 0x01032110.
                    int devAddr = (UInt16)((e.Value.Addr << 8) + e.Key.DevInfo.IpAddress) << 16;
                    ParamIndexsNeed.Add(devAddr + _devProjectNOAddr);
                    ParamIndexsNeed.Add(devAddr + _iduCapAdjustPos);
                    ParamIndexsNeed.Add(devAddr + _iduHearAreaProtPos);
                    ParamIndexsNeed.Add(devAddr + _iduFilterWashingTimePos);
                    ParamIndexsNeed.Add(devAddr + _iduFanStaticPres);
                    ParamIndexsNeed.Add(devAddr + _iduEnvTempSamplePos);
                    ParamIndexsNeed.Add(devAddr + _iduIntakeAirHeatingTSAdjPos);
                    ParamIndexsNeed.Add(devAddr + _iduIntakeAirCoolingTSAdjValue);
                    ParamIndexsNeed.Add(devAddr + _iduCeilingUnitSetupPos);
                    ParamIndexsNeed.Add(devAddr + _iduPoweronStatusIndex);                    
                }
                _deCmdCallback.SetActiveCmd(this);
            }
            else
            {
                _deCmdCallback.SetActiveCmd(null);
            }
        }

        public override void UpdateValue<T>(Int32 devAddr, Int32 paramIndex, T val)
        {
            if (_dlg != null)
            {
                IDeviceGroupCallback grp = _deviceTreeData[(devAddr >> 8) & 0xff];
                if (grp != null)
                {
                    // If no unit or several units are selected, incoming values are ignored.
                    if (_dlg.GetSelIDUCount() == 1)
                    {
                        String val2Str = String.Empty;
                        switch (paramIndex)
                        {
                            case _devProjectNOAddr:
                                // These three fields get the group's formatted display value for
                                // the unit in the low byte of devAddr.
                                val2Str = grp.GetDispValue(devAddr & 0xff, paramIndex);
                                this._dlg.UpdateCurrProjectNOTxtBlockContent(val2Str);
                                break;
                            case _iduFilterWashingTimePos:
                                val2Str = grp.GetDispValue(devAddr & 0xff, paramIndex);
                                this._dlg.UpdateCurrIDUFilterWashingTimeTxBlockContent(val2Str);
                                break;
                            case _iduHearAreaProtPos:
                                val2Str = grp.GetDispValue(devAddr & 0xff, paramIndex);
                                this._dlg.UpdateCurrIDUHeatAreaProtTxBlockContent(val2Str);
                                break;
                            case _iduFanStaticPres:
                                // These three pass the address and index to the dialog instead of
                                // a formatted string.
                                this._dlg.UpdateCurrIDUFanStaticPresTxBlockContent(devAddr, paramIndex);
                                break;
                            case _iduIntakeAirHeatingTSAdjPos:
                                this._dlg.UpdateCurrIDUIntakeAirHeatingTSAdjValueTxBlockContent(devAddr, paramIndex);
                                break;
                            case _iduIntakeAirCoolingTSAdjValue:
                                this._dlg.UpdateCurrIDUIntakeAirCoolingTSAdjValueTxBlockContent(devAddr, paramIndex);
                                break;
                            // Values for capacity adjustment, temperature sampling, ceiling setup
                            // and power-on status are requested but leave the dialog unchanged
                            // here.
                            default:break;
                        }
                    }
                }
            }
        }
    }
}
