/*
 * Opens a modal device-control dialog and builds the parameter indexes to poll for the devices
 * chosen through it. Each SetActive method clears the inherited ParamIndexsNeed list, adds one
 * index per setting per device (a per-device base plus a fixed offset), and then registers this
 * command in its own callback slot; passing null unregisters it instead. All three methods share
 * that one list, so the last call decides what is polled. Execute blocks until the dialog closes,
 * then drops the dialog and the active command, after which UpdateValue returns early.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using InterfaceLib;
using Buses;

namespace CANLib
{
    public class ControlIDUsCmd : DeCommandBase
    {
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        public static bool _flagcontrolIDU = false;//控制室内机数据刷新
        protected List<Device> _idus = new List<Device>();//idus字典
        /// <summary>
        /// Offsets of setting parameters within one device. Each stays below 0x10000, so adding it
        /// to a device base only fills the low 16 bits of the index.
        /// </summary>
        private const int  _powerOnSettingPos = 0x1F00;
        private const int _modeSettingPos = 0x2100;
        private const int _tempSettingPos = 0x7300;
        private const int _HumiditySettingPos = 0x7115;

        private const int _vertSwingSettingPos = 0x2102;
        private const int _horiSwingSettingPos = 0x2103;
        private const int _fanSpeedSettingPos = 0x2101;

        private const int _electHeaterSettingPos = 0x1F24;
        private const int _dryAuxiliaryHeaterSettingPos = 0x1F26;

        //-----------------------------------------------
        private const int _waterTankPowerSettingPos = 0x1C00;//热水机
        private const int _lifeHotWaterModeSettingPos = 0x2115;//生活热水模式
        private const int _quickHotWaterSettingPos = 0x1C05;//快速
        //-----------------------------------------------
        private const int _lifeHotWaterPowerSettingPos = 0x1C00;//商用热泵热水机
        private const int _lifeHotWaterMode_HWPSettingPos = 0x2115;//商用热泵热水机生活热水模式
        private const int _quickHotWater_HWPSettingPos = 0x1C05;//商用热泵热水机快速
        //-----------------------------------------------
        private const int _floorHeaterPowerSettingPos = 0x1C01;//商用热泵热水机采暖开关
        private const int _floorHeaterWaterTempSettingPos = 0x7326;//商用热泵快速加热出水模式设定
        private const int _ACWaterTempSettingPos = 0x732A;//商用热泵单模式加热出水模式设定
        //-----------------------------------------------
        //----------------新风参数地址------------------
        private const int _powerOnOff_NewFANSettingPos = 0x3F00;//开关机
        private const int _superSpeed_NewFANSettingPos = 0x3F01;//超速
        private const int _remoteMaskCtrlModel_NewFANSettingPos = 0x3F03;//遥控器面板控制模式
        private const int _remoteMaskSwitch_NewFANSettingPos = 0x3F04;//遥控器面板运行开关
        private const int _remoteLock_NewFANSettingPos = 0x3F05;//遥控器锁定
        private const int _maskTiming_NewFANSettingPos = 0x3F08;//面板定时设定
        private const int _maskOn_NewFANSettingPos = 0x3F06;//遥控器面板定时开启时间
        private const int _maskOff_NewFANSettingPos = 0x3F07;//遥控器面板定时关闭时间
        private const int _ctrlMode_NewFANSettingPos=0x4101;//控制模式0:手动模式1:自动模式
        private const int _speedSet_NewFANSettingPos=0x4102;//风量设定

        ControlIDUsDlg _dlg;
        public ControlIDUsCmd(IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            // Fetched once here and read later by UpdateValue, keyed by the group address taken
            // from devAddr.
            this._deviceTreeData = this._deCmdCallback.GetDevicesTreeData();
        }

        public override void Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog receives both the callback and this command, so it can call the SetActive
            // methods below.
            this._dlg = new ControlIDUsDlg(this._deCmdCallback, this);
            this._dlg.Owner = this.Owner;
            this._dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this._dlg.ShowInTaskbar = false;
            // ShowDialog blocks until the user closes the window, so the cleanup lines run only
            // after that.
            this._dlg.ShowDialog();
            // With the reference cleared, UpdateValue returns at its first check.
            this._dlg = null;

            this._deCmdCallback.SetActiveCmd(null);
        }

        public void SetActiveCmd(Dictionary<Device, IDeviceGroupCallback> devGroups)
        {
            if (devGroups != null)
            {
                // Clearing first limits polling to the current selection; without it, indexes from
                // an earlier selection would stay in the list.
                this.ParamIndexsNeed.Clear();
                foreach (var item in devGroups)
                {
                    // The group address goes in the high byte and the device's IpAddress in the
                    // low byte, and the 16-bit result is moved into the top half. Example: Addr 2
                    // and IpAddress 5 give 0x0205, then 0x02050000, and the power setting index
                    // becomes 0x02051F00. The ushort cast drops any bits above 16, and a high byte
                    // of 0x80 or more makes the int negative.
                    int unitIndexBase = (int)(((ushort)(((item.Value.Addr << 8) + item.Key.DevInfo.IpAddress))) << 0x10);
                    this.ParamIndexsNeed.Add(unitIndexBase + _powerOnSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _modeSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _tempSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _HumiditySettingPos);

                    this.ParamIndexsNeed.Add(unitIndexBase + _vertSwingSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _horiSwingSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _fanSpeedSettingPos);

                    this.ParamIndexsNeed.Add(unitIndexBase + _electHeaterSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _dryAuxiliaryHeaterSettingPos);
                }
                // Registration happens only after the list is complete.
                this._deCmdCallback.SetActiveCmd(this);
            }
            else
            {
                // A null selection unregisters the command instead of polling an empty list.
                this._deCmdCallback.SetActiveCmd(null);
            }
        }

        //-----------------------------------------------
        public void SetActiveWTCmd(Dictionary<Device, IDeviceGroupCallback> devGroups)
        {
            if (devGroups != null)
            {
                // Same rebuild as SetActiveCmd, but only three water-tank offsets are added per
                // device.
                this.ParamIndexsNeed.Clear();
                foreach (var item in devGroups)
                {
                    int unitIndexBase = (int)(((ushort)(((item.Value.Addr << 8) + item.Key.DevInfo.IpAddress))) << 0x10);
                    this.ParamIndexsNeed.Add(unitIndexBase + _waterTankPowerSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _lifeHotWaterModeSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _quickHotWaterSettingPos);
                }
                // Uses its own callback slot, separate from SetActiveCmd.
                this._deCmdCallback.SetActiveWTCmd(this);
            }
            else
            {
                this._deCmdCallback.SetActiveWTCmd(null);
            }
        }
        
        //-----------------------------------------------
        public void SetActiveHWPCmd(Dictionary<Device, IDeviceGroupCallback> devGroups)
        {
            if (devGroups != null)
            {
                // Rebuilds the list with eight offsets per device, mixing water-tank settings with
                // power and mode.
                this.ParamIndexsNeed.Clear();
                foreach (var item in devGroups)
                {
                    int unitIndexBase = (int)(((ushort)(((item.Value.Addr << 8) + item.Key.DevInfo.IpAddress))) << 0x10);
                    this.ParamIndexsNeed.Add(unitIndexBase + _waterTankPowerSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _lifeHotWaterModeSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _quickHotWaterSettingPos);

                    this.ParamIndexsNeed.Add(unitIndexBase + _floorHeaterPowerSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _floorHeaterWaterTempSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _powerOnSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _ACWaterTempSettingPos);
                    this.ParamIndexsNeed.Add(unitIndexBase + _modeSettingPos);
                }
                // Registered in its own slot, separate from the other two methods.
                this._deCmdCallback.SetActiveHWPCmd(this);
            }
            else
            {
                this._deCmdCallback.SetActiveHWPCmd(null);
            }
        }
        //-----------------------------------------------
        public override void UpdateValue<T>(int devAddr, int paramIndex, T val)
        {
            // Value updates that arrive after the dialog has closed are ignored.
            if (this._dlg == null) return;
            // The shift binds tighter than the mask, so this is (devAddr >> 8) & 0xff. Example:
            // devAddr 0x0205 gives key 2.
            var devRow = this._deviceTreeData[(int)(devAddr >> 8 & 0xff)];
            if (devRow == null) return;
        }
    }
}
