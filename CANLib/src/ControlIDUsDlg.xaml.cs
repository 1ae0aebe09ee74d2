/*
 * Runs a WPF dialog where the user checks systems, then individual indoor units, water tanks and
 * hydro boxes inside them, and then applies control settings to the checked devices. Checking a
 * system adds its group to SelDeviceGroups and rebuilds the three device panels from every checked
 * group. Each device checkbox goes through SelectIDU, which files the device into the all-device
 * list and into the per-category list and device-to-group map whose English or Chinese marker its
 * display name contains. The per-category maps are the ones passed to the command objects built in
 * InitAllComboBox. From the per-category counts, SelectIDU also decides which command controls are
 * enabled and which map the host command is told to display. Button_Click then fires every
 * registered control's setting action and reports success in the language number the callback
 * returns.
 */
#pragma warning disable 1591

namespace CANLib
{
    #region References

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using InterfaceLib;

    #endregion

    /// <summary>
    ///     ControlIDUsDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ControlIDUsDlg : Window
    {
        #region Fields

        /// <summary>
        /// Device groups keyed by group number, fetched once in the constructor. Systems are the
        /// entries whose category is ODU, and SelectIDU finds a device's group here through its
        /// DevInfo.GroupNO.
        /// </summary>
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        /// <summary>
        /// Every checked device of any category. The select-all handlers compare its count with
        /// _iduCheckBoxs, and SelectIDU resets the whole panel when it is empty.
        /// </summary>
        private List<Device> _selIDUs = new List<Device>();
        /// <summary>
        /// Checked devices whose display name marks them as indoor units; its count decides how the
        /// indoor-unit command controls are enabled.
        /// </summary>
        private List<Device> _selIMs = new List<Device>();
        /// <summary>
        /// Checked water tanks, kept in step with _selWTGroups by SelectIDU.
        /// </summary>
        private List<Device> _selWTs = new List<Device>();
        /// <summary>
        /// Checked hydro boxes, kept in step with _selHWPGroups by SelectIDU.
        /// </summary>
        private List<Device> _selHWPs = new List<Device>();
        private List<Device> _selNewFANs = new List<Device>();
        /// <summary>
        /// Systems whose checkboxes are checked, in check order. InitIDUsPanel lists devices from
        /// all of them, not just the latest.
        /// </summary>
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();
        /// <summary>
        /// Maps each checked device, whatever its category, to the group callback of its system.
        /// Add in SelectIDU throws for a device that is already present.
        /// </summary>
        private Dictionary<Device, IDeviceGroupCallback> _selDevGroups = new Dictionary<Device, IDeviceGroupCallback>();
        /// <summary>
        /// Device-to-group map for checked indoor units. The indoor-unit command objects receive
        /// this dictionary, and EnableDispIMTxtBlocksContent hands it to the host when exactly one
        /// unit is checked.
        /// </summary>
        private Dictionary<Device, IDeviceGroupCallback> _selIMGroups = new Dictionary<Device, IDeviceGroupCallback>();

        /// <summary>
        /// Device-to-group map for checked water tanks, passed to the water-tank commands and to
        /// SetActiveWTCmd.
        /// </summary>
        private Dictionary<Device, IDeviceGroupCallback> _selWTGroups = new Dictionary<Device, IDeviceGroupCallback>();

        /// <summary>
        /// Device-to-group map for checked hydro boxes, passed to the hydro-box commands and to
        /// SetActiveHWPCmd.
        /// </summary>
        private Dictionary<Device, IDeviceGroupCallback> _selHWPGroups = new Dictionary<Device, IDeviceGroupCallback>();

        private Dictionary<Device, IDeviceGroupCallback> _selNewFANGroups =
            new Dictionary<Device, IDeviceGroupCallback>();

        /// <summary>
        /// Checkboxes for every listed device across the indoor-unit, water-tank and hydro-box
        /// panels, each holding its Device in Tag. InitIDUsPanel rebuilds the list from scratch.
        /// </summary>
        private List<CheckBox> _iduCheckBoxs = new List<CheckBox>();

        /// <summary>
        /// Controls bound to a command object in InitAllComboBox, kept in construction order;
        /// Button_Click fires each one's setting action.
        /// </summary>
        private List<QueryAndSettingControl> m_controlList = new List<QueryAndSettingControl>();

        private IDeCommandCallback _iDeCmdCallback;

        /// <summary>
        /// Key of the most recently checked system, or -1 before any system has been checked.
        /// InitIDUsPanel lists nothing while it is -1, and unchecking a system leaves it unchanged.
        /// </summary>
        private int currentGroupNo = -1;

        private bool _enableUpdateSingleSysContent = false;
        /// <summary>
        /// Host command that supplies the Owner for every command object and receives the active
        /// selection through SetActiveCmd, SetActiveWTCmd and SetActiveHWPCmd.
        /// </summary>
        private ControlIDUsCmd _hostCmd;
        #endregion

        #region Ctor & Dtor

        public ControlIDUsDlg(IDeCommandCallback iDeCmdCallback, ControlIDUsCmd hostCmd)
        {
            // Named controls such as SystemsPanel and PowerBtn exist only after this call, so it
            // must run before any Init method.
            InitializeComponent();
            _iDeCmdCallback = iDeCmdCallback;
            // The callback has to be assigned first because the tree data comes from it. A null
            // result leaves the systems panel empty.
            _deviceTreeData = _iDeCmdCallback.GetDevicesTreeData();
            _hostCmd = hostCmd;

            InitSystemsPanel();
            // All command controls start disabled; SelectIDU enables a category's controls once a
            // device of that category is checked.
            InitAllButtons(false);
            // _hostCmd must already be set here because InitAllComboBox reads its Owner for every
            // command object.
            InitAllComboBox();

            SelectAllBtn_IDU.Click += SelectAllBtn_Click; //注册全选按钮事件
            SelectInvertedBtn_IDU.Click += SelectInvertedBtn_Click; //注册反选按钮事件
            SelectAllBtn_WT.Click += SelectAllBtn_WT_Click;
            SelectInvertedBtn_WT.Click += SelectInvertedBtn_WT_Click;
            SelectAllBtn_HWP.Click += SelectAllBtn_HWP_Click;
            SelectInvertedBtn_HWP.Click += SelectInvertedBtn_HWP_Click;
        }

        #endregion

        #region Public Properties

        public List<Device> SelIDUs
        {
            get { return _selIDUs; }
            set { _selIDUs = value; }
        }

        public List<Device> SelIMs
        {
            get { return _selIMs; }
            set { _selIMs = value; }
        }

        public List<Device> SelWTs
        {
            get { return _selWTs; }
            set { _selWTs = value; }
        }

        public List<Device> SelHWPs
        {
            get { return _selHWPs; }
            set { _selHWPs = value; }
        }

        public List<Device> SelNewFAN
        {
            get { return _selNewFANs; }
            set { _selNewFANs = value; }
        }

        /// <summary>
        /// Exposes the protected system list without a setter; SysCheckBox_Click adds and removes
        /// systems through this property.
        /// </summary>
        public List<IDeviceGroupCallback> SelDeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
        }

        public Dictionary<Device, IDeviceGroupCallback> SelDevGroups
        {
            get { return _selDevGroups; }
            set { _selDevGroups = value; }
        }

        public Dictionary<Device, IDeviceGroupCallback> SelIMGroups
        {
            get { return _selIMGroups; }
            set { _selIMGroups = value; }
        }

        public Dictionary<Device, IDeviceGroupCallback> SelWTGroups
        {
            get { return _selWTGroups; }
            set { _selWTGroups = value; }
        }

        public Dictionary<Device, IDeviceGroupCallback> SelHWPGroups
        {
            get { return _selHWPGroups; }
            set { _selHWPGroups = value; }
        }

        public Dictionary<Device, IDeviceGroupCallback> SelNewFANGroups
        {
            get { return _selNewFANGroups; }
            set { _selNewFANGroups = value; }
        }

        public bool EnableUpdateSingleSysContent
        {
            get { return _enableUpdateSingleSysContent; }
            // The setter discards the assigned value and always stores false, as its own comment
            // says single-system update is not allowed. The field also starts false, so the getter
            // returns false for the whole life of the dialog.
            set 
            { 
            _enableUpdateSingleSysContent = false;//不允许单个系统更新
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Flips every indoor-unit checkbox: unselected ones become checked and selected ones
        /// become unchecked, each change going through SelectIDU so the lists and buttons follow.
        /// Example: with unit A checked and B unchecked, the click leaves A unchecked and B
        /// checked. Water tanks and hydro boxes keep their state because of the name test.
        /// </summary>
        private void SelectInvertedBtn_Click(object sender, RoutedEventArgs e) //反选按钮事件
        {
            // Decisions are made against this copy of the selection as it was before the click,
            // while SelectIDU changes _selIDUs inside the loop.
            var previous = new List<Device>();
            foreach (var cur in _selIDUs)
            {
                previous.Add(cur);
            }
            foreach (var cur in _iduCheckBoxs)
            {
                if (!previous.Contains((Device)cur.Tag))
                {
                    //Select an unselected one.
                    if ((((Device)cur.Tag).DispName.Contains("IDU")) || (((Device)cur.Tag).DispName.Contains("内机")))
                    {
                        // IsChecked is set before SelectIDU because SelectIDU reads it to choose
                        // between adding and removing.
                        cur.IsChecked = true;
                        SelectIDU(cur);
                    }

                }
                else
                {
                    //Deselct a pre-selected one.
                    if ((((Device)cur.Tag).DispName.Contains("IDU")) || (((Device)cur.Tag).DispName.Contains("内机")))
                    {
                        cur.IsChecked = false;
                        SelectIDU(cur);
                    }

                }
            }
        }

        /// <summary>
        /// Checks every indoor-unit checkbox not yet selected and routes each through SelectIDU.
        /// The count guard compares the selection across all categories with all checkboxes, so the
        /// click does nothing only when every listed device is already checked.
        /// </summary>
        private void SelectAllBtn_Click(object sender, RoutedEventArgs e) //全选按钮事件
        {
            if (_selIDUs.Count != _iduCheckBoxs.Count)
            {
                foreach (var cur in _iduCheckBoxs)
                {
                    if (!_selIDUs.Contains((Device)cur.Tag))
                    {
                        //Select an unselected one.
                        if ((((Device)cur.Tag).DispName.Contains("IDU")) || (((Device)cur.Tag).DispName.Contains("内机"))) //only one if...UI display reason
                        {
                            cur.IsChecked = true;
                            SelectIDU(cur);
                        }
                    }

                }
            }
            
        }

        /// <summary>
        /// Same pattern as SelectAllBtn_Click, but it matches water tanks by name. The guard still
        /// uses the all-category counts.
        /// </summary>
        private void SelectAllBtn_WT_Click(object sender, RoutedEventArgs e) //全选按钮事件
        {
            if (_selIDUs.Count != _iduCheckBoxs.Count)
            {
                foreach (var cur in _iduCheckBoxs)
                {
                    if (!_selIDUs.Contains((Device)cur.Tag))
                    {
                        //Select an unselected one.
                        if (((((Device)cur.Tag).DispName.Contains("Water tank")) || (((Device)cur.Tag).DispName.Contains("水箱")))) //only one if...UI display reason
                        {
                            cur.IsChecked = true;
                            SelectIDU(cur);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Inverts the water-tank checkboxes only, against a copy of the selection taken before the
        /// click; other categories keep their state.
        /// </summary>
        private void SelectInvertedBtn_WT_Click(object sender, RoutedEventArgs e) //反选按钮事件
        {
            var previous = new List<Device>();
            foreach (var cur in _selIDUs)
            {
                previous.Add(cur);
            }
            foreach (var cur in _iduCheckBoxs)
            {
                if (!previous.Contains((Device)cur.Tag))
                {
                    //Select an unselected one.
                    if (((((Device)cur.Tag).DispName.Contains("Water tank")) || (((Device)cur.Tag).DispName.Contains("水箱"))))
                    {
                        cur.IsChecked = true;
                        SelectIDU(cur);
                    }

                }
                else
                {
                    //Deselct a pre-selected one.
                    if (((((Device)cur.Tag).DispName.Contains("Water tank")) || (((Device)cur.Tag).DispName.Contains("水箱"))))
                    {
                        cur.IsChecked = false;
                        SelectIDU(cur);
                    }

                }
            }
        }

        /// <summary>
        /// Selects every unselected hydro box by name. The guard uses the all-category counts, as
        /// in the other select-all handlers.
        /// </summary>
        private void SelectAllBtn_HWP_Click(object sender, RoutedEventArgs e) //全选按钮事件
        {
            if (_selIDUs.Count != _iduCheckBoxs.Count)
            {
                foreach (var cur in _iduCheckBoxs)
                {
                    if (!_selIDUs.Contains((Device)cur.Tag))
                    {
                        //Select an unselected one.
                        if ((((((Device)cur.Tag).DispName.Contains("Hydro box")) || (((Device)cur.Tag).DispName.Contains("发生器"))))) //only one if...UI display reason
                        {
                            cur.IsChecked = true;
                            SelectIDU(cur);
                        }
                    }

                }
            }
            
        }

        /// <summary>
        /// Inverts the hydro-box checkboxes only, against a copy of the selection taken before the
        /// click.
        /// </summary>
        private void SelectInvertedBtn_HWP_Click(object sender, RoutedEventArgs e) //反选按钮事件
        {
            var previous = new List<Device>();
            foreach (var cur in _selIDUs)
            {
                previous.Add(cur);
            }
            foreach (var cur in _iduCheckBoxs)
            {
                if (!previous.Contains((Device)cur.Tag))
                {
                    //Select an unselected one.
                    if ((((((Device)cur.Tag).DispName.Contains("Hydro box")) || (((Device)cur.Tag).DispName.Contains("发生器")))))
                    {
                        cur.IsChecked = true;
                        SelectIDU(cur);
                    }

                }
                else
                {
                    //Deselct a pre-selected one.
                    if ((((((Device)cur.Tag).DispName.Contains("Hydro box")) || (((Device)cur.Tag).DispName.Contains("发生器")))))
                    {
                        cur.IsChecked = false;
                        SelectIDU(cur);
                    }
                }
            }
        }

        private void SelectAllBtn_FAN_Click(object sender, RoutedEventArgs e) //全选按钮事件
        {
            if (_selNewFANs.Count != _iduCheckBoxs.Count)
            {
                foreach (var cur in _iduCheckBoxs)
                {
                    if (!_selNewFANs.Contains((Device)cur.Tag))
                    {
                        //Select an unselected one.
                        if ((((((Device)cur.Tag).DispName.Contains("ERV")) || (((Device)cur.Tag).DispName.Contains("新风机"))))) //only one if...UI display reason
                        {
                            cur.IsChecked = true;
                            SelectIDU(cur);
                        }
                    }

                }
            }
            
        }

        private void SelectInvertedBtn_FAN_Click(object sender, RoutedEventArgs e) //反选按钮事件
        {
            var previous = new List<Device>();
            foreach (var cur in _selIDUs)
            {
                previous.Add(cur);
            }
            foreach (var cur in _iduCheckBoxs)
            {
                if (!previous.Contains((Device)cur.Tag))
                {
                    //Select an unselected one.
                    if ((((((Device)cur.Tag).DispName.Contains("ERV")) || (((Device)cur.Tag).DispName.Contains("新风机")))))
                    {
                        cur.IsChecked = true;
                        SelectIDU(cur);
                    }

                }
                else
                {
                    //Deselct a pre-selected one.
                    if ((((((Device)cur.Tag).DispName.Contains("ERV")) || (((Device)cur.Tag).DispName.Contains("新风机")))))
                    {
                        cur.IsChecked = false;
                        SelectIDU(cur);
                    }

                }
            }
        }


        /// <summary>
        /// Lists only the systems (groups made by an ODU). The Tag holds the int group key,
        /// which SysCheckBox_Click casts back.
        /// </summary>
        private void InitSystemsPanel()
        {
            if (_deviceTreeData != null)
            {
                foreach (var cur in _deviceTreeData)
                {
                    if (cur.Value.DeviceGroupCat == DevGroupCat.ODU) //Single out the systems (ODU groups).
                    {
                        var ckBox = new CheckBox();
                        ckBox.Width = 118;
                        ckBox.Content = cur.Value.Name;
                        ckBox.ToolTip = cur.Value.Name;
                        ckBox.Tag = cur.Key;
                        ckBox.Click += SysCheckBox_Click;
                        SystemsPanel.Children.Add(ckBox);
                    }
                }
            }
        }


        /// <summary>
        /// Adds the clicked system to SelDeviceGroups or removes it, then rebuilds all three device
        /// panels, which also clears every device selection inside InitIDUsPanel. On uncheck it
        /// also tells the host to show nothing, blanks the displayed values and disables all
        /// command controls.
        /// </summary>
        private void SysCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var model = e.Source as CheckBox;
            if (model != null)
            {
                if (model.IsChecked == true)
                {
                    // The int key stored in Tag by InitSystemsPanel indexes the tree data. The
                    // group is cast to IDeviceGroupCallback, which throws InvalidCastException if
                    // the group does not implement it.
                    SelDeviceGroups.Add((IDeviceGroupCallback) _deviceTreeData[(int) model.Tag]);
                    currentGroupNo = (int) model.Tag;
                    // The panels are cleared here because InitIDUsPanel only adds checkboxes to
                    // them.
                    IDUsPanel.Children.Clear();
                    WTsPanel.Children.Clear();
                    HWPsPanel.Children.Clear();
                    InitIDUsPanel();
                }
                else
                {
                    // Because of the Contains test, unchecking a system that was never recorded
                    // changes nothing.
                    if (SelDeviceGroups.Contains((IDeviceGroupCallback) _deviceTreeData[(int) model.Tag]))
                    {
                        SelDeviceGroups.Remove((IDeviceGroupCallback) _deviceTreeData[(int) model.Tag]);
                        IDUsPanel.Children.Clear();
                        WTsPanel.Children.Clear();
                        HWPsPanel.Children.Clear();
                        InitIDUsPanel();
                        EnableDispIDUTxtBlocksContent(false);
                        ResetAllCurrTxtBlocksContent();
                        InitAllButtons(false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the device checkbox list from every checked system after emptying all
        /// per-category selections, so any rebuild starts with nothing selected. A device gets a
        /// checkbox only if its address is 32 or more, it is active, and its display name contains
        /// an indoor-unit, water-tank or hydro-box marker in English or Chinese.
        /// </summary>
        private void InitIDUsPanel() //Init IDUsUI panel based on selected system.
        {
            _iduCheckBoxs.Clear();
            SelIDUs.Clear(); 
            SelIMs.Clear();//重新显示panel后，重置所有选中的内机
            SelWTs.Clear();
            SelHWPs.Clear();

            // Clear keeps these as the same dictionary objects that InitAllComboBox passed to the
            // command objects.
            SelDevGroups.Clear();
            SelIMGroups.Clear();
            SelWTGroups.Clear();
            SelHWPGroups.Clear();
            // Nothing is listed until a system has been checked at least once. After that this
            // return is never taken, because currentGroupNo is never set back to -1.
            if (currentGroupNo == -1)
            {
                return;
            }

            if (_deviceTreeData != null)
            {
                foreach (var cur in SelDeviceGroups)
                {
                    foreach (var dev in cur.Devices)
                    {

                        // Devices with an address below 32 never get a checkbox in any panel.
                        if (dev.Value.DevInfo.IpAddress >= 32)
                        {
                            if (((dev.Value.DispName.Contains("内机")) || (dev.Value.DispName.Contains("IDU"))))
                            {
                                // An inactive device falls through to the next category test,
                                // whose own IsActive check also fails, so it gets no checkbox.
                                if (dev.Value.IsActive)
                                {
                                    var ckBox = new CheckBox();
                                    ckBox.Content = dev.Value.DispName;
                                    ckBox.ToolTip = dev.Value.DispName;
                                    ckBox.Width = 138;
                                    ckBox.Tag = dev.Value;
                                    ckBox.Click += IDUCheckBox_Click;
                                    _iduCheckBoxs.Add(ckBox);
                                    IDUsPanel.Children.Add(ckBox);
                                    // continue keeps a device that matched as an indoor unit from
                                    // also being tested as a water tank or hydro box. Each device
                                    // lands in at most one panel, and the indoor-unit test wins.
                                    continue;
                                }

                            }
                        }
                        if (dev.Value.DevInfo.IpAddress >= 32)
                        {
                            if (((dev.Value.DispName.Contains("水箱")) || (dev.Value.DispName.Contains("Water tank"))))
                            {
                                if (dev.Value.IsActive)
                                {
                                    var ckBox = new CheckBox();
                                    ckBox.Content = dev.Value.DispName;
                                    ckBox.ToolTip = dev.Value.DispName;
                                    ckBox.Width = 138;
                                    ckBox.Tag = dev.Value;
                                    ckBox.Click += IDUCheckBox_Click;
                                    _iduCheckBoxs.Add(ckBox);
                                    WTsPanel.Children.Add(ckBox);
                                    continue;
                                }
                            }
                        }
                        if (dev.Value.DevInfo.IpAddress >= 32)
                        {
                            if (((dev.Value.DispName.Contains("发生器")) || (dev.Value.DispName.Contains("Hydro box"))))
                            {
                                if (dev.Value.IsActive)
                                {
                                    var ckBox = new CheckBox();
                                    ckBox.Content = dev.Value.DispName;
                                    ckBox.ToolTip = dev.Value.DispName;
                                    ckBox.Width = 138;
                                    ckBox.Tag = dev.Value;
                                    ckBox.Click += IDUCheckBox_Click;
                                    _iduCheckBoxs.Add(ckBox);
                                    HWPsPanel.Children.Add(ckBox);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets every command control group in one call; with false it locks the dialog when
        /// nothing is selected.
        /// </summary>
        private void InitAllButtons(bool isEnable)
        {
            InitSingleIDUButtons(isEnable);
            InitMultiIDUsButtons(isEnable);
            InitMultiWTsButtons(isEnable);
            InitMultiHWPsButtons(isEnable);
        }


        /// <summary>
        /// Builds one command object per control, gives it the host's Owner, binds it to its XAML
        /// control with SetValue and records the control in m_controlList. Indoor-unit commands
        /// receive SelIMGroups, water-tank ones SelWTGroups and hydro-box ones SelHWPGroups.
        /// IDUTempSettingCtrlCmd, IDUPowerCtrlCmd and IDURunningModeSettingCtrlCmd are reused with
        /// the water-tank or hydro-box map, and SelDevGroups is passed to none of them.
        /// </summary>
        private void InitAllComboBox()
        {
            var idUPowerCtrlCmd = new IDUPowerCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idUPowerCtrlCmd.Owner = _hostCmd.Owner;
            idUPowerCtrlCmd.SetValue(PowerBtn);
            m_controlList.Add(PowerBtn);
            var idURunningModeSettingCtrlCmd = new IDURunningModeSettingCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idURunningModeSettingCtrlCmd.Owner = _hostCmd.Owner;
            idURunningModeSettingCtrlCmd.SetValue(RunningModeBtn);
            m_controlList.Add(RunningModeBtn);
            var idUVertSwingCtrlCmd = new IDUVertSwingCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idUVertSwingCtrlCmd.Owner = _hostCmd.Owner;
            idUVertSwingCtrlCmd.SetValue(VerticallySwingBtn);
            m_controlList.Add(VerticallySwingBtn);
            var idUHoriSwingCtrlCmd = new IDUHoriSwingCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idUHoriSwingCtrlCmd.Owner = _hostCmd.Owner;
            idUHoriSwingCtrlCmd.SetValue(HorizontallySwingBtn);
            m_controlList.Add(HorizontallySwingBtn);
            var idUTempSettingCtrlCmd = new IDUTempSettingCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idUTempSettingCtrlCmd.Owner = _hostCmd.Owner;
            idUTempSettingCtrlCmd.SetValue(TemperatureSettingBtn);
            m_controlList.Add(TemperatureSettingBtn);
            var idUHumSettingCtrlCmd = new IDUHumSettingCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idUHumSettingCtrlCmd.Owner = _hostCmd.Owner;
            idUHumSettingCtrlCmd.SetValue(HumiditySettingBtn);
            m_controlList.Add(HumiditySettingBtn);
            var idUFanSpeedCtrlCmd = new IDUFanSpeedCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idUFanSpeedCtrlCmd.Owner = _hostCmd.Owner;
            idUFanSpeedCtrlCmd.SetValue(FanSpeedBtn);
            m_controlList.Add(FanSpeedBtn);
            var idUElectricHeaterCtrlCmd = new IDUElectricHeaterCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idUElectricHeaterCtrlCmd.Owner = _hostCmd.Owner;
            idUElectricHeaterCtrlCmd.SetValue(ElectricHeaterBtn);
            m_controlList.Add(ElectricHeaterBtn);
            var idUDryAuxiliaryHeaterCtrlCmd = new IDUDryAuxiliaryHeaterCtrlCmd(SelIMGroups, _iDeCmdCallback);
            idUDryAuxiliaryHeaterCtrlCmd.Owner = _hostCmd.Owner;
            idUDryAuxiliaryHeaterCtrlCmd.SetValue(DryAuxiliaryHeaterBtn);
            m_controlList.Add(DryAuxiliaryHeaterBtn);
            // From here the commands target water tanks through SelWTGroups.
            var waterTankPowerCtrlCmd = new WaterTankPowerCtrlCmd(SelWTGroups, _iDeCmdCallback);
            waterTankPowerCtrlCmd.Owner = _hostCmd.Owner;
            waterTankPowerCtrlCmd.SetValue(WaterTankPowerBtn);
            m_controlList.Add(WaterTankPowerBtn);
            var setTempCtrlCmd = new IDUTempSettingCtrlCmd(SelWTGroups, _iDeCmdCallback);
            setTempCtrlCmd.Owner = _hostCmd.Owner;
            setTempCtrlCmd.SetValue(TemperatureSettingBtn_WT);
            m_controlList.Add(TemperatureSettingBtn_WT);
            var lifeHotWaterModeCtrlCmd = new LifeHotWaterModeCtrlCmd(SelWTGroups, _iDeCmdCallback);
            lifeHotWaterModeCtrlCmd.Owner = _hostCmd.Owner;
            lifeHotWaterModeCtrlCmd.SetValue(LifeHotWaterModeBtn);
            m_controlList.Add(LifeHotWaterModeBtn);
            var quickHotWaterCtrlCmd = new QuickHotWaterCtrlCmd(SelWTGroups, _iDeCmdCallback);
            quickHotWaterCtrlCmd.Owner = _hostCmd.Owner;
            quickHotWaterCtrlCmd.SetValue(QuickHotWaterBtn);
            m_controlList.Add(QuickHotWaterBtn);
            // From here the commands target hydro boxes through SelHWPGroups, including power,
            // running-mode and temperature commands named for indoor units.
            var lifeHotWaterPowerCtrlCmd = new WaterTankPowerCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            lifeHotWaterPowerCtrlCmd.Owner = _hostCmd.Owner;
            lifeHotWaterPowerCtrlCmd.SetValue(LifeHotWaterPowerBtn_HWP);
            m_controlList.Add(LifeHotWaterPowerBtn_HWP);
            var lifeHotWaterModeCtrlCmdHWP = new LifeHotWaterModeCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            lifeHotWaterModeCtrlCmdHWP.Owner = _hostCmd.Owner;
            lifeHotWaterModeCtrlCmdHWP.SetValue(LifeHotWaterModeBtn_HWP);
            m_controlList.Add(LifeHotWaterModeBtn_HWP);
            var setTempCtrlCmdHWP = new IDUTempSettingCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            setTempCtrlCmdHWP.Owner = _hostCmd.Owner;
            setTempCtrlCmdHWP.SetValue(WTSetTempBtn);
            m_controlList.Add(WTSetTempBtn);
            var quickHotWaterCtrlCmdHWP = new QuickHotWaterCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            quickHotWaterCtrlCmdHWP.Owner = _hostCmd.Owner;
            quickHotWaterCtrlCmdHWP.SetValue(QuickHotWaterBtn_HWP);
            m_controlList.Add(QuickHotWaterBtn_HWP);
            var floorHeaterPowerCtrlCmd = new FloorHeaterPowerCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            floorHeaterPowerCtrlCmd.Owner = _hostCmd.Owner;
            floorHeaterPowerCtrlCmd.SetValue(FloorHeaterPowerBtn);
            m_controlList.Add(FloorHeaterPowerBtn);
            var floorHeaterWaterTempCtrlCmd = new FloorHeaterWaterTempCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            floorHeaterWaterTempCtrlCmd.Owner = _hostCmd.Owner;
            floorHeaterWaterTempCtrlCmd.SetValue(FloorHeaterWaterTempBtn);
            m_controlList.Add(FloorHeaterWaterTempBtn);
            var acPowerCtrlCmd = new IDUPowerCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            acPowerCtrlCmd.Owner = _hostCmd.Owner;
            acPowerCtrlCmd.SetValue(OnoffStatusBtn);
            m_controlList.Add(OnoffStatusBtn);
            var acWaterTempCtrlCmd = new ACWaterTempCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            acWaterTempCtrlCmd.Owner = _hostCmd.Owner;
            acWaterTempCtrlCmd.SetValue(ACWaterTempBtn);
            m_controlList.Add(ACWaterTempBtn);
            var acRunningmodeCtrlCmd = new IDURunningModeSettingCtrlCmd(SelHWPGroups, _iDeCmdCallback);
            acRunningmodeCtrlCmd.Owner = _hostCmd.Owner;
            acRunningmodeCtrlCmd.SetValue(ACRunningmodeBtn);
            m_controlList.Add(ACRunningmodeBtn);
        }

        private void InitSingleIDUButtons(bool isEnable)
        {

        }

        /// <summary>
        /// Indoor-unit controls; SelectIDU enables them while at least one indoor unit is checked.
        /// </summary>
        private void InitMultiIDUsButtons(bool isEnable)
        {
            PowerBtn.IsEnabled = isEnable;
            RunningModeBtn.IsEnabled = isEnable;
            VerticallySwingBtn.IsEnabled = isEnable;
            HorizontallySwingBtn.IsEnabled = isEnable;
            TemperatureSettingBtn.IsEnabled = isEnable;
            HumiditySettingBtn.IsEnabled = isEnable;
            FanSpeedBtn.IsEnabled = isEnable;
            ElectricHeaterBtn.IsEnabled = isEnable;
            DryAuxiliaryHeaterBtn.IsEnabled = isEnable;
        }

        /// <summary>
        /// Water-tank controls; SelectIDU enables them while at least one water tank is checked.
        /// </summary>
        private void InitMultiWTsButtons(bool isEnable)
        {
            WaterTankPowerBtn.IsEnabled = isEnable;
            TemperatureSettingBtn_WT.IsEnabled = isEnable;
            LifeHotWaterModeBtn.IsEnabled = isEnable;
            QuickHotWaterBtn.IsEnabled = isEnable;
        }

        /// <summary>
        /// Hydro-box controls; SelectIDU enables them while at least one hydro box is checked.
        /// </summary>
        private void InitMultiHWPsButtons(bool isEnable)
        {
            LifeHotWaterPowerBtn_HWP.IsEnabled = isEnable;
            LifeHotWaterModeBtn_HWP.IsEnabled = isEnable;
            WTSetTempBtn.IsEnabled = isEnable;
            QuickHotWaterBtn_HWP.IsEnabled = isEnable;
            FloorHeaterPowerBtn.IsEnabled = isEnable;
            FloorHeaterWaterTempBtn.IsEnabled = isEnable;
            OnoffStatusBtn.IsEnabled = isEnable;
            ACRunningmodeBtn.IsEnabled = isEnable;
            ACWaterTempBtn.IsEnabled = isEnable;
        }
        private void InitMultiFANsButtons(bool isEnable)
        {
        }



        private void MaskTopSecretPart(Visibility isVisible)
        {

        }

        /// <summary>
        /// Every device checkbox in all three panels routes here. A source that is not a CheckBox
        /// gives null, which SelectIDU skips apart from recomputing control state.
        /// </summary>
        private void IDUCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var model = e.Source as CheckBox;
            SelectIDU(model);
        }

        /// <summary>
        /// Applies one checkbox's state to the selections, then recomputes control state from the
        /// counts. The device always goes into SelIDUs and SelDevGroups, and also into each
        /// per-category list and map whose marker its display name contains. The category tests are
        /// independent, so a name matching two markers is filed in both.
        /// </summary>
        private void SelectIDU(CheckBox cbox)
        {
            if (cbox != null)
            {
                try
                {
                    // The checkbox must already hold its new state. Checked means add; anything
                    // else, including an indeterminate null, means remove.
                    if (cbox.IsChecked == true)
                    {
                        // The list Add runs before the dictionary Add. If the dictionary already
                        // holds this device, Dictionary.Add throws, the catch below traces the
                        // message, and the remaining adds are skipped while the list keeps the new
                        // entry.
                        SelIDUs.Add((Device) cbox.Tag);
                        // The group is looked up in the tree data by the device's own group
                        // number, not taken from the checked system list.
                        SelDevGroups.Add((Device)cbox.Tag, (IDeviceGroupCallback)_deviceTreeData[((Device) cbox.Tag).DevInfo.GroupNO]);
                        if (((Device)cbox.Tag).DispName.Contains("IDU") || ((Device)cbox.Tag).DispName.Contains("内机"))
                        {
                            SelIMs.Add((Device)cbox.Tag);
                            SelIMGroups.Add((Device)cbox.Tag, (IDeviceGroupCallback)_deviceTreeData[((Device)cbox.Tag).DevInfo.GroupNO]);
                        }
                        if (((Device)cbox.Tag).DispName.Contains("Water tank") || ((Device)cbox.Tag).DispName.Contains("水箱"))
                        {
                            SelWTs.Add((Device)cbox.Tag);
                            SelWTGroups.Add((Device)cbox.Tag, (IDeviceGroupCallback)_deviceTreeData[((Device)cbox.Tag).DevInfo.GroupNO]);
                        }
                        if (((Device)cbox.Tag).DispName.Contains("Hydro box") || ((Device)cbox.Tag).DispName.Contains("发生器"))
                        {
                            SelHWPs.Add((Device)cbox.Tag);
                            SelHWPGroups.Add((Device)cbox.Tag, (IDeviceGroupCallback)_deviceTreeData[((Device)cbox.Tag).DevInfo.GroupNO]);
                        }
                    }
                    else
                    {
                        // For both the list and the dictionary, removing a device that is not
                        // present returns false without throwing.
                        SelIDUs.Remove((Device) cbox.Tag);
                        SelDevGroups.Remove((Device)cbox.Tag);
                        if (((Device)cbox.Tag).DispName.Contains("IDU") || ((Device)cbox.Tag).DispName.Contains("内机"))
                        {
                            SelIMs.Remove((Device)cbox.Tag); //选框反选后将内机从列表中删除
                            SelIMGroups.Remove((Device)cbox.Tag);
                        }
                        if (((Device)cbox.Tag).DispName.Contains("Water tank") || ((Device)cbox.Tag).DispName.Contains("水箱"))
                        {
                            SelWTs.Remove((Device)cbox.Tag); //选框反选后将内机从列表中删除
                            SelWTGroups.Remove((Device)cbox.Tag);
                        }
                        if (((Device)cbox.Tag).DispName.Contains("Hydro box") || ((Device)cbox.Tag).DispName.Contains("发生器"))
                        {
                            SelHWPs.Remove((Device)cbox.Tag); //选框反选后将内机从列表中删除
                            SelHWPGroups.Remove((Device)cbox.Tag);
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Exceptions from casts, lookups or duplicate keys are only written to Trace,
                    // and the control-state updates below still run.
                    Trace.WriteLine(exp.Message);
                }
            }
            // The host display is cleared for all three categories, text is reset and every
            // control is disabled; the per-category blocks below then repeat the disable for their
            // own group.
            if (SelIDUs.Count == 0) //No selected device -> Init Panel without any interaction.
            {

                EnableDispIMTxtBlocksContent(false);
                EnableDispWTTxtBlocksContent(false);
                EnableDispHWPTxtBlocksContent(false);
                ResetAllCurrTxtBlocksContent();
                InitAllButtons(false);

            }
            // With one indoor unit, the controls are enabled and its map goes to the host through
            // SetActiveCmd. With several, the controls stay enabled, '*' is passed as the content
            // and the host is told to show nothing. Example: checking unit A and then unit B moves
            // from the first case to the second.
            if (SelIMs.Count == 0) //无选中的内机
            {
                InitMultiIDUsButtons(false);
                ResetIMSelTxtBlocksContent("");
                EnableDispIMTxtBlocksContent(false);
            }
            else if (SelIMs.Count == 1)
            {
                InitMultiIDUsButtons(true);
                EnableDispIMTxtBlocksContent(true);
            }
            else
            {
                InitMultiIDUsButtons(true);
                ResetIMSelTxtBlocksContent("*");
                EnableDispIMTxtBlocksContent(false);
            }
            // The same three-way split for water tanks, driving SetActiveWTCmd.
            if (SelWTs.Count == 0) //No selected device -> Init Panel without any interaction.
            {
                InitMultiWTsButtons(false);
                ResetWTSelTxtBlocksContent("");
                EnableDispWTTxtBlocksContent(false);
            }
            else if (SelWTs.Count == 1)
            {
                InitMultiWTsButtons(true);
                EnableDispWTTxtBlocksContent(true);
            }
            else
            {
                InitMultiWTsButtons(true);
                ResetWTSelTxtBlocksContent("*");
                EnableDispWTTxtBlocksContent(false);
            }
            // The same three-way split for hydro boxes, driving SetActiveHWPCmd.
            if (SelHWPs.Count == 0) //No selected device -> Init Panel without any interaction.
            {
                InitMultiHWPsButtons(false);
                ResetHWPSelTxtBlocksContent("");
                EnableDispHWPTxtBlocksContent(false);
            }
            else if (SelHWPs.Count == 1)
            {
                InitMultiHWPsButtons(true);
                EnableDispHWPTxtBlocksContent(true);
            }
            else
            {
                InitMultiHWPsButtons(true);
                ResetHWPSelTxtBlocksContent("*");
                EnableDispHWPTxtBlocksContent(false);
            }

        }

        /// <summary>
        /// Looks up the unit text for a parameter index in the newest CAN protocol metadata. It
        /// returns the converter's unit if non-empty, '℃' when the unit is the empty string, and an
        /// empty string when the index has no item. dataIndex is cast to ushort, so in the default
        /// unchecked context a value like 65537 wraps to 1.
        /// </summary>
        public string GetUnitTxt(int dataIndex)
        {
            var item = _iDeCmdCallback.GetNewestProtocolMeta("CAN").GetParamItemMeta((ushort)dataIndex);
            if (item != null)
            {
                // Only the empty string is replaced by the default, and GetUnit is called a second
                // time for the value returned.
                if (item.IXConvertor.GetUnit() != string.Empty)
                {
                    return item.IXConvertor.GetUnit();
                }
                else
                {
                    return "℃";
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Clears the displayed values for the single-device view and for every category, passing
        /// empty content.
        /// </summary>
        private void ResetAllCurrTxtBlocksContent()
        {
            ResetSingleIDUTxtBlocksContent();
            ResetIMSelTxtBlocksContent("");
            ResetWTSelTxtBlocksContent("");
            ResetHWPSelTxtBlocksContent("");
            ResetNewFANSelTxtBlocksContent("");
         }

        private void ResetIMSelTxtBlocksContent(string content)
        {

        }
        private void ResetWTSelTxtBlocksContent(string content)
        {

        }
        private void ResetHWPSelTxtBlocksContent(string content)
        {

        }

        private void ResetNewFANSelTxtBlocksContent(string content)
        {

        }

        private void ResetSingleIDUTxtBlocksContent()
        {

        }

        /// <summary>
        /// With true the host is given SelDevGroups, the map of every checked device; with false
        /// the host's active command is cleared.
        /// </summary>
        private void EnableDispIDUTxtBlocksContent(bool isEnable) //单选再编辑按钮为准
        {
            if (isEnable)
            {
                _hostCmd.SetActiveCmd(SelDevGroups);
            }
            else
            {
                _hostCmd.SetActiveCmd(null);
            }
        }

        /// <summary>
        /// Hands the indoor-unit map to the host only when enabled; SelectIDU enables it just for
        /// exactly one checked unit.
        /// </summary>
        private void EnableDispIMTxtBlocksContent(bool isEnable) //单选再编辑按钮为准
        {
            if (isEnable)
            {
                _hostCmd.SetActiveCmd(SelIMGroups);
            }
            else
            {
                _hostCmd.SetActiveCmd(null);
            }
        }
        /// <summary>
        /// Same as the indoor-unit version, but for water tanks through SetActiveWTCmd.
        /// </summary>
        private void EnableDispWTTxtBlocksContent(bool isEnable) //单选再编辑按钮为准
        {
            if (isEnable)
            {
                _hostCmd.SetActiveWTCmd(SelWTGroups);
            }
            else
            {
                _hostCmd.SetActiveWTCmd(null);
            }
        }
        /// <summary>
        /// Same as the indoor-unit version, but for hydro boxes through SetActiveHWPCmd.
        /// </summary>
        private void EnableDispHWPTxtBlocksContent(bool isEnable) //单选再编辑按钮为准
        {
            if (isEnable)
            {
                _hostCmd.SetActiveHWPCmd(SelHWPGroups);
            }
            else
            {
                _hostCmd.SetActiveHWPCmd(null);
            }
        }

        /// <summary>
        /// Rebuilds the system checkboxes from the current tree data. The new checkboxes start
        /// unchecked while SelDeviceGroups keeps its entries.
        /// </summary>
        private void RefreshSystemsPanel()
        {
            SystemsPanel.Children.Clear();
            InitSystemsPanel();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Counts checked devices across all categories.
        /// </summary>
        public int GetSelIDUCount()
        {
            return _selIDUs.Count;
        }

        public int GetSelIMCount()
        {
            return _selIMs.Count;
        }


        public int GetSelWTCount()
        {
            return _selWTs.Count;
        }
        public int GetSelHWPCount()
        {
            return _selHWPs.Count;
        }
        public int GetSelNewFANCount()
        {
            return _selNewFANs.Count;
        }

        /// <summary>
        /// Shows a parameter value in txtBlock when a category has exactly one checked device and
        /// devAddr names that device. The value comes from that device's group map through
        /// GetDispValue. If several categories match, the last assignment wins, and a category with
        /// more than one checked device writes nothing.
        /// </summary>
        protected void UpdateMultiSelIDUsTxtBlockContent(TextBlock txtBlock, int devAddr, int paramIndex)
        {

            if (_selIMs.Count == 1)
            {
                // devAddr carries the group number in bits 8–15 and the device address in bits
                // 0–7, and the masks discard higher bits. Example: 0x0123 gives group 1 and
                // address 0x23 (35), which matches a device with GroupNO 1 and IpAddress 35.
                var groupNo = (devAddr >> 8) & 0xFF;
                var shortAddr = devAddr & 0xFF;

                if ((_selIMs[0].DevInfo.GroupNO == groupNo) && (_selIMs[0].DevInfo.IpAddress == shortAddr))
                {
                    txtBlock.Text =_selIMGroups[_selIMs[0]].GetDispValue(shortAddr, paramIndex);
                }
            }
            if (_selWTs.Count == 1)
            {
                var groupNo = (devAddr >> 8) & 0xFF;
                var shortAddr = devAddr & 0xFF;

                if ((_selWTs[0].DevInfo.GroupNO == groupNo) && (_selWTs[0].DevInfo.IpAddress == shortAddr))
                {
                    txtBlock.Text = _selWTGroups[_selWTs[0]].GetDispValue(shortAddr, paramIndex);
                }
            }
            if (_selHWPs.Count == 1)
            {
                var groupNo = (devAddr >> 8) & 0xFF;
                var shortAddr = devAddr & 0xFF;

                if ((_selHWPs[0].DevInfo.GroupNO == groupNo) && (_selHWPs[0].DevInfo.IpAddress == shortAddr))
                {
                    txtBlock.Text = _selHWPGroups[_selHWPs[0]].GetDispValue(shortAddr, paramIndex);
                }
            }
            if (_selNewFANs.Count == 1)
            {
                var groupNo = (devAddr >> 8) & 0xFF;
                var shortAddr = devAddr & 0xFF;

                if ((_selNewFANs[0].DevInfo.GroupNO == groupNo) && (_selNewFANs[0].DevInfo.IpAddress == shortAddr))
                {
                    txtBlock.Text = _selNewFANGroups[_selNewFANs[0]].GetDispValue(shortAddr, paramIndex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Raises the static _flagcontrolIDU flag on ControlIDUsCmd, runs every registered
        /// control's setting action in two full passes in m_controlList order, then lowers the
        /// flag. The success message is chosen by the callback's language number: 1 simplified
        /// Chinese, 2 Russian, 3 Spanish, 4 Turkish, 5 German, 6 Italian, 7 French, 8 Portuguese, 9
        /// traditional Chinese, and any other value English.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ControlIDUsCmd._flagcontrolIDU = true;
            foreach (QueryAndSettingControl control in m_controlList)
            {
                // Each call passes a new plain object as sender and an empty RoutedEventArgs
                // rather than the control itself.
                control.SettingButton_Click(new object(), new RoutedEventArgs());
            }
            // The second pass repeats the same calls in the same order once the first pass has
            // finished for every control.
            foreach (QueryAndSettingControl control in m_controlList)
            {
                control.SettingButton_Click(new object(), new RoutedEventArgs());
            }
            // The flag is lowered only after both passes, so it is true for every
            // SettingButton_Click call made here.
            ControlIDUsCmd._flagcontrolIDU = false;
            // LanguageIDNum is called afresh for each comparison, and the message is shown once
            // both passes have returned.
            if (CAN.DevCmdCallback.LanguageIDNum() == 1)
            {
                System.Windows.MessageBox.Show("命令下发成功");
            }
            else if (CAN.DevCmdCallback.LanguageIDNum() == 2)
            {
                System.Windows.MessageBox.Show("Команда(ы) успешно отправлена(ы).");
            }
            else if (CAN.DevCmdCallback.LanguageIDNum() == 3)
            {
                System.Windows.MessageBox.Show("Orden (es) enviados con éxito.");
            }
            else if (CAN.DevCmdCallback.LanguageIDNum() == 4)
            {
                System.Windows.MessageBox.Show("Istek(ler) başarıyla gönderildi.");
            }
            else if (CAN.DevCmdCallback.LanguageIDNum() == 5)
            {
                System.Windows.MessageBox.Show("Befehl erfolgreich gesendet.");
            }
            else if (CAN.DevCmdCallback.LanguageIDNum() == 6)
            {
                System.Windows.MessageBox.Show("Ordine(i) inviato con successo");
            }
            else if (CAN.DevCmdCallback.LanguageIDNum() == 7)
            {
                System.Windows.MessageBox.Show("Ordre(s) envoyé(s) correctement.");
            }
            else if (CAN.DevCmdCallback.LanguageIDNum() == 8)
            {
                System.Windows.MessageBox.Show("Pedido(s) enviado com sucesso");
            }
            else if (CAN.DevCmdCallback.LanguageIDNum() == 9)
            {
                System.Windows.MessageBox.Show("指令下達成功");
            }
            else
            {
                System.Windows.MessageBox.Show("Order(s) sent successfully.");
            }

        }
    }
}
