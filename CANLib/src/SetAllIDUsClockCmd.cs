/*
 * Defines configuration commands for unit groups and indoor units. SetAllIDUsClockCmd and
 * SK6SystemSettingsCmd derive from DeCommandBase and open their own modal dialogs. The rest derive
 * from CANDeCommand and supply a caption, an initial display string and an int-to-text option map
 * through overrides, then turn the integer sel given to OnSettingHandlerInternal into CAN frames.
 * Group-level commands loop over DeviceGroups and send to address 8 with a code derived from sel,
 * while most per-IDU commands send sel itself to each device's IpAddress. Two commands use
 * CANDe48CmdProcessor short frames instead.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using InterfaceLib;
using System.Windows.Input;
using System.Windows.Controls;

namespace CANLib
{
    /// <summary>
    /// 设置IDU时钟，执行后弹出时钟设置对话框。
    /// </summary>
    public class SetAllIDUsClockCmd : DeCommandBase
    {
        /// <summary>
        /// 机组集合
        /// </summary>
        public List<IDeviceGroupCallback> DeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
            set { _iDeviceGroupCallbacks = value; }
        }
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();

        public SetAllIDUsClockCmd(List<IDeviceGroupCallback> iDevGroupCallbacks, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            // The caller's list is stored by reference and later handed to ClockSettingDlg, so
            // later changes to that list are visible to the dialog.
            DeviceGroups = iDevGroupCallbacks;
        }

        #region public method
        /// <summary>
        /// Opens a ClockSettingDlg over every group in DeviceGroups, centred on this command's
        /// Owner and titled from the IDUClockSetting resource. ShowDialog blocks until the dialog
        /// closes, and no frame is sent here.
        /// </summary>
        public override void ExecuteEx()
        {
            //这两行代码必须要，否则执行指令队列中的这个指令时，dig中显示的是界面当前选中的设备，而发送的却是队列中下一个的参数
            IDeviceGroupCallback iDevGroupCallback = _deCmdCallback.GetDeviceGroupCallback();
            _iDeviceGroupCallback = iDevGroupCallback;

            ClockSettingDlg qsDlg = new ClockSettingDlg(DeviceGroups);
            qsDlg.Owner = this.Owner;
            qsDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            qsDlg.ShowInTaskbar = false;
            qsDlg.Title = GetDlgCaption();
            qsDlg.ShowDialog();         
        }
        #endregion

        #region protected method

        protected string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUClockSetting");
        }

        #endregion
    }

    /// <summary>
    /// 机组制热模式设置
    /// </summary>
    public class SetDevGroupHeatModeCmd : CANDeCommand
    {
        protected IDeCommandCallback _selDevGroup;
        /// <summary>
        /// Parameter index whose protocol metadata supplies the heating-mode option texts.
        /// </summary>
        protected readonly int _dataIndex = 8533;  

        public SetDevGroupHeatModeCmd(List<IDeviceGroupCallback> iDevGroupCallbacks, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            DeviceGroups = iDevGroupCallbacks;
        }

        #region protected method
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Takes the first value-field map of parameter 8533, so the option keys and texts come
            // from the protocol definition rather than from resources.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("DevGroupHeatingModeSetting");
        }

        /// <summary>
        /// 设置按钮被点击后的响应
        /// </summary>
        /// <param name="sel"></param>
        protected override void OnSettingHandlerInternal(int sel)
        {
            // Sends one frame per group in DeviceGroups, always to address 8 with type 0x71.
            // Selections 1, 2, 3 and 4 map to codes 30, 31, 29 and 32; the order is not ascending,
            // since sel 3 gives 29.
            IEnumerator<IDeviceGroupCallback> iDevGroupCallbacksEnumerator = DeviceGroups.GetEnumerator();
            while (iDevGroupCallbacksEnumerator.MoveNext())
            {
                // The switch is evaluated again for each group. For example, sel 2 over three
                // groups sends three frames, each with code 31. Sel 0, or any value outside 1 to
                // 4, sends nothing.
                switch (sel)
                {
                    case 1:
                        CANDeE5CmdProcessor.CreateByteFrame(iDevGroupCallbacksEnumerator.Current, 
                                                            8, 
                                                            0x71, 
                                                            30, 
                                                            CANFrameHelper.DebugKeysPos);
                        break;

                    case 2:
                        CANDeE5CmdProcessor.CreateByteFrame(iDevGroupCallbacksEnumerator.Current, 
                                                            8, 
                                                            0x71, 
                                                            31, 
                                                            CANFrameHelper.DebugKeysPos);
                        break;

                    case 3:
                        CANDeE5CmdProcessor.CreateByteFrame(iDevGroupCallbacksEnumerator.Current, 
                                                            8, 
                                                            0x71, 
                                                            29, 
                                                            CANFrameHelper.DebugKeysPos);
                        break;

                    case 4:
                        CANDeE5CmdProcessor.CreateByteFrame(iDevGroupCallbacksEnumerator.Current, 
                                                            8, 
                                                            0x71, 
                                                            32, 
                                                            CANFrameHelper.DebugKeysPos);
                        break;

                    case 0:
                        break;
                }
            }

        }
        #endregion
    }


    public class SetEnergySavingModeCmd : CANDeCommand
    {
        private readonly int _dataIndex = 4410;

        public SetEnergySavingModeCmd(List<IDeviceGroupCallback> iDevGroupCallbacks, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            DeviceGroups = iDevGroupCallbacks;
        }

        #region protected method
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Option keys and texts for the energy-saving mode come from the first value-field map
            // of parameter 4410.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("SysEnergySavingModeSetting");
        }

        /// <summary>
        /// 设置按钮被点击后的响应
        /// </summary>
        /// <param name="sel"></param>
        protected override void OnSettingHandlerInternal(int sel)
        {
            IEnumerator<IDeviceGroupCallback> iDevGroupCallbacksEnumerator = DeviceGroups.GetEnumerator();
            while (iDevGroupCallbacksEnumerator.MoveNext())
            {
                if (sel != 0)
                {
                    // The code is offset from sel: sel 1 sends 35 and sel 3 sends 37. The byte
                    // cast wraps above 255, so sel 222 would send 0.
                    byte funcType = (byte)(34 + sel);
                    CANDeE5CmdProcessor.CreateByteFrame(iDevGroupCallbacksEnumerator.Current, 
                                                        8, 
                                                        0x71, 
                                                        funcType, CANFrameHelper.DebugKeysPos);
                }
            }

        }
        #endregion
    }

    /// <summary>
    /// 环境T(sor)采样位置设置，对所给的所有IDU执行“设置”命令。
    /// </summary>
    public class SetIDUEnvTsorSamplePosCmd : CANDeCommand
    {
        /// <summary>
        /// 机组和对应的设备
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 8460;

        /// <summary>
        /// 初始化设备和对应的机组
        /// </summary>
        /// <param name="idusInfo"></param>
        /// <param name="deCmdCallback"></param>
        public SetIDUEnvTsorSamplePosCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo,
            IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        #region protected method

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // A fixed map with keys 1 to 4 and texts from resources; protMeta is not consulted.
            return new Dictionary<int, string>()
            {
                { 1, CAN.DevCmdCallback.FindResource("IDU")},
                { 2, CAN.DevCmdCallback.FindResource("HandRemote")},
                { 3, CAN.DevCmdCallback.FindResource("HeatHandAndCoolIDU")},
                { 4, CAN.DevCmdCallback.FindResource("HeatIDUAndCoolHand")},
            };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUEnvTsorSamplePos");
        }


        protected override void OnSettingHandlerInternal(int sel)
        {
            // Sends one frame per entry in _idusInfo, through that IDU's own group and addressed
            // by its IpAddress. Sel itself is the byte value, with no offset, and 0x0a is the last
            // argument. For example, sel 3 sends 3 to every IDU, while sel 0 sends nothing.
            IEnumerator<KeyValuePair<Device, IDeviceGroupCallback>> idusEnumer = _idusInfo.GetEnumerator();
            while (idusEnumer.MoveNext())
            {
                if(sel != 0)
                {
                    CANDeE5CmdProcessor.CreateByteFrame(idusEnumer.Current.Value, 
                                                        idusEnumer.Current.Key.DevInfo.IpAddress,
                                                        0x71, 
                                                        (byte)sel, 
                                                        0x0a);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// 静压选择
    /// </summary>
    public class SetIDUFanStaticPresCmd : CANDeCommand
    {
        /// <summary>
        /// 机组和对应的设备
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 8464;

        /// <summary>
        /// 初始化设备和对应的机组
        /// </summary>
        /// <param name="idusInfo"></param>
        /// <param name="deCmdCallback"></param>
        public SetIDUFanStaticPresCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo,
            IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        #region protected method

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Nine fixed options, keyed 1 to 9, with texts from the StaticPres resources; protMeta
            // is ignored.
            return new Dictionary<int, string>()
            {
                { 1, CAN.DevCmdCallback.FindResource("StaticPres1")},
                { 2, CAN.DevCmdCallback.FindResource("StaticPres2")},
                { 3, CAN.DevCmdCallback.FindResource("StaticPres3")},
                { 4, CAN.DevCmdCallback.FindResource("StaticPres4")},
                { 5, CAN.DevCmdCallback.FindResource("StaticPres5")},
                { 6, CAN.DevCmdCallback.FindResource("StaticPres6")},
                { 7, CAN.DevCmdCallback.FindResource("StaticPres7")},
                { 8, CAN.DevCmdCallback.FindResource("StaticPres8")},
                { 9, CAN.DevCmdCallback.FindResource("StaticPres9")},
            };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUFanStaticPreSetting");
        }

        /// <summary>
        /// 设置按钮被点击后的响应
        /// </summary>
        /// <param name="sel"></param>
        protected override void OnSettingHandlerInternal(int sel)
        {
            // Like the sampling-position command, each IDU receives sel unchanged as the byte at
            // its own address, but with 0x13 as the last argument. Sel 0 is skipped.
            IEnumerator<KeyValuePair<Device, IDeviceGroupCallback>> idusEnumer = _idusInfo.GetEnumerator();
            while (idusEnumer.MoveNext())
            {
                if (sel != 0)
                {
                    CANDeE5CmdProcessor.CreateByteFrame(idusEnumer.Current.Value,
                                                        idusEnumer.Current.Key.DevInfo.IpAddress,
                                                        0x71,
                                                        (byte)sel,
                                                        0x13);
                }
            }
        }

        #endregion
    }


    /// <summary>
    /// 设置IDU过滤网的清洗时间。
    /// 单IDU命令
    /// </summary>
    public class SetIDUFilterWashingTimeCmd : CANDeCommand
    {
        /// <summary>
        /// Item1 is the single target IDU and Item2 is the group through which its frames are sent.
        /// </summary>
        protected Tuple<Device, IDeviceGroupCallback> _iduInfo;
        protected Dictionary<int, string> _options;
        protected Dictionary<string, int> _covertOptions;
        protected Dictionary<int, string> _sortedOptions;
        protected readonly int _dataIndex = 28937;

        public SetIDUFilterWashingTimeCmd(Tuple<Device, IDeviceGroupCallback> iduInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _iduInfo = iduInfo;            
        }

        #region protected method
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // Reads the stored display value of parameter 28937 for this IDU's address from its
            // group; the iDevGroupCallbackTmp argument is ignored.
            return _iduInfo.Item2.GetDispValue(_iduInfo.Item1.DevInfo.IpAddress, _dataIndex);
        }

        /// <summary>
        /// 获取单位
        /// </summary>
        /// <returns></returns>
        public override string GetUnitTxt()
        {
            return "h";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The washing-time options come from the first value-field map of parameter 28937, the
            // same index used for the initial display.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUFilterCleanTime");
        }

        /// <summary>
        /// 设置按钮被点击后的响应
        /// </summary>
        /// <param name="sel"></param>
        protected override void OnSettingHandlerInternal(int sel)
        {
            if (sel != 0)
            {
                // Sends one frame to this IDU only, with sel as the byte value; the trailing 09 is
                // decimal 9. Sel 0 sends nothing.
                CANDeE5CmdProcessor.CreateByteFrame(_iduInfo.Item2,
                                                    _iduInfo.Item1.DevInfo.IpAddress,                        
                                                    0x71,
                                                    (byte)sel, 09);
            }
        }
        #endregion
    }

    /// <summary>
    /// 内机掉电记忆模式
    /// 选项包括“待机”和“恢复”。
    /// </summary>
    public class SetIDUPowerOffMemoryModeCmd : CANDeCommand
    {
        protected readonly int _dataIndex = 7960;
        
        public SetIDUPowerOffMemoryModeCmd(List<IDeviceGroupCallback> iDevGroupCallbacks, 
            IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            DeviceGroups = iDevGroupCallbacks;
        }

        #region protected method
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Only two options exist: key 0 for WaitingOn and key 1 for Recover.
            return new Dictionary<int, string>()
            {
                {0, CAN.DevCmdCallback.FindResource("WaitingOn")},
                {1, CAN.DevCmdCallback.FindResource("Recover")},
            };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUPowerOffMemoryMode");
        }

        /// <summary>
        /// 设置按钮被点击后的响应
        /// </summary>
        /// <param name="sel"></param>
        protected override void OnSettingHandlerInternal(int sel)
        {
            // Unlike most handlers here, sel is not filtered, so 0 is sent as a real value. All
            // groups in DeviceGroups go into a single call with 4 and a trailing 0.
            CANDe48CmdProcessor.CreateShortFrameWithEffectiveFlags(DeviceGroups, 4, sel, 0);
            
        }
        #endregion
    }

    /// <summary>
    /// 内机工程号设置
    /// 单IDU命令
    /// </summary>
    public class SetIDUProjectNOCmd : CANDeCommand
    {
        protected Tuple<Device, IDeviceGroupCallback> _iduInfo;
        protected readonly int _dataIndex = 4112;
        

        public SetIDUProjectNOCmd(Tuple<Device, IDeviceGroupCallback> iduInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _iduInfo = iduInfo;
        }

        #region protected method
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // The initial display is this IDU's stored value of parameter 4112, read through its
            // group.
            return _iduInfo.Item2.GetDispValue(_iduInfo.Item1.DevInfo.IpAddress, _dataIndex);              
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Offers every number from 1 to 255, since the loop stops before 0x100, each shown as
            // decimal text; 0 is not offered.
            Dictionary<int, string> options = new Dictionary<int, string>();
            for (int i = 1; i < 0x100; ++i)
            {
                options.Add(i, i.ToString());
            }
            return options;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUProjectNOSetting");
        }

        /// <summary>
        /// 设置按钮被点击后的响应。
        /// </summary>
        /// <param name="sel"></param>
        protected override void OnSettingHandlerInternal(int sel)
        {            
            // The value goes out as a word frame with type 0x72, not a byte frame. It is sent
            // unconditionally, and the ushort cast leaves 1 to 255 unchanged.
            CANDeE5CmdProcessor.CreateWordFrame(_iduInfo.Item2,
                                                _iduInfo.Item1.DevInfo.IpAddress,
                                                0x72,
                                                (ushort)sel, 0);
        }
        #endregion
    }

    /// <summary>
    /// 主室内机模式切换
    /// </summary>
    public class SetMasterIDUCmd : CANDeCommand
    {
        protected IDeviceGroupCallback _selDevGroup;
        protected readonly int _dataIndex = 7937;
        /// <summary>
        /// Filled only by GetMasterIDUAddr and returned as-is by GetOptions. Keys are the group's
        /// Devices keys, and values are device display names.
        /// </summary>
        protected Dictionary<int, string> _idus = new Dictionary<int, string>();

        public SetMasterIDUCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _selDevGroup = selDevGroup;           
        }

        #region protected method

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // Works from the group given to the constructor, not from the argument passed in.
            return GetMasterIDUAddr(_selDevGroup);
        }

        /// <summary>
        /// Requires the group to be a UIDeviceGroup, since the cast throws InvalidCastException
        /// otherwise.
        /// </summary>
        protected string GetMasterIDUAddr(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            IEnumerator<KeyValuePair<int, Device>> IDUsEnumerator =
                ((UIDeviceGroup)iDevGroupCallbackTmp).Devices.GetEnumerator();
            string masterIDUNam = null;
            while (IDUsEnumerator.MoveNext())
            {
                // Only active devices with IpAddress above 31 become options. Among them, the
                // first in enumeration order whose bool value of parameter 7937 is true supplies
                // the returned name. Example: an inactive device at 32, an active one at 33 with
                // the flag false and an active one at 34 with the flag true gives two options and
                // returns the name of the device at 34.
                if (IDUsEnumerator.Current.Value.DevInfo.IpAddress > 31
                    && IDUsEnumerator.Current.Value.IsActive)
                {
                    _idus.Add(IDUsEnumerator.Current.Key, IDUsEnumerator.Current.Value.DispName);
                    if (masterIDUNam == null)
                    {
                        if (IDUsEnumerator.Current.Value.GetBoolValue((ushort)_dataIndex))
                        {
                            masterIDUNam = IDUsEnumerator.Current.Value.DispName;
                        }
                    }
                }
            }
            if (masterIDUNam != null)
            {
                return masterIDUNam.ToString();
            }
            else
            {
                // When no candidate has the flag set, the None resource text is shown as the
                // current master.
                return CAN.DevCmdCallback.FindResource("None");
            }
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Empty until GetMasterIDUAddr has run, because that method is the only place _idus is
            // filled.
            return _idus;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("MasterIDUModeSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // A sel of -1, meaning nothing was selected, sends nothing. Any other value is sent as
            // the key in one short frame with 3, to the selected group only.
            if (sel != -1)
            {
                CANDe48CmdProcessor.CreateShortFrame((new List<IDeviceGroupCallback>(){ _selDevGroup }), 3, sel);
            }            
        }

        #endregion
    }

    /// <summary>
    /// 解冻循环K1设置
    /// 机组级命令。给指定机组设置解冻循环K1时间
    /// </summary>
    public class SetThawCycleK1Cmd : CANDeCommand
    {
        private readonly int _dataIndex = 4411;

        public SetThawCycleK1Cmd(List<IDeviceGroupCallback> iDevGroupCallbacks, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            DeviceGroups = iDevGroupCallbacks;
        }

        #region protected method
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        public override string GetUnitTxt()
        {
            return "min";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Option keys and texts for the thaw-cycle K1 time come from the first value-field map
            // of parameter 4411.
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("ThawCycleK");
        }

        /// <summary>
        /// 设置按钮被点击后的响应
        /// </summary>
        /// <param name="sel"></param>
        protected override void OnSettingHandlerInternal(int sel)
        {
            IEnumerator<IDeviceGroupCallback> iDevGroupCallbacksEnumerator = DeviceGroups.GetEnumerator();
            while (iDevGroupCallbacksEnumerator.MoveNext())
            {
                if (sel != 0)
                {
                    // The code is offset by 36: sel 1 sends 37 and sel 4 sends 40, to address 8 of
                    // every group. Sel 0 is skipped.
                    byte funcType = (byte)(36 + sel);
                    CANDeE5CmdProcessor.CreateByteFrame(iDevGroupCallbacksEnumerator.Current, 8,
                                                        0x71,
                                                        funcType, CANFrameHelper.DebugKeysPos);
                }
            }

        }
        #endregion
    }

    /// <summary>
    /// 设置机组的静音模式。
    /// </summary>
    public class SetODUSilenceModeCmd : CANDeCommand
    {
        protected readonly int _dataIndex = 8532;

        public SetODUSilenceModeCmd(List<IDeviceGroupCallback> iDevGroupCallbacks, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            DeviceGroups = iDevGroupCallbacks;
        }

        #region protected method
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // Keys 1 to 13 carry the texts Mode0 to Mode12, looked up through _deCmdCallback.
            return new Dictionary<int, string>()
            {
                {1, _deCmdCallback.FindResource("Mode0")},
                {2, _deCmdCallback.FindResource("Mode1")},
                {3, _deCmdCallback.FindResource("Mode2")},
                {4, _deCmdCallback.FindResource("Mode3")},
                {5, _deCmdCallback.FindResource("Mode4")},
                {6, _deCmdCallback.FindResource("Mode5")},
                {7, _deCmdCallback.FindResource("Mode6")},
                {8, _deCmdCallback.FindResource("Mode7")},
                {9, _deCmdCallback.FindResource("Mode8")},
                {10, _deCmdCallback.FindResource("Mode9")},
                {11, _deCmdCallback.FindResource("Mode10")},
                {12, _deCmdCallback.FindResource("Mode11")},
                {13, _deCmdCallback.FindResource("Mode12")},
            };
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("SilenceModeSetting");
        }

        /// <summary>
        /// 设置按钮被点击后的响应
        /// </summary>
        /// <param name="sel"></param>
        protected override void OnSettingHandlerInternal(int sel)
        {
            IEnumerator<IDeviceGroupCallback> iDevGroupCallbacksEnumerator = DeviceGroups.GetEnumerator();
            while (iDevGroupCallbacksEnumerator.MoveNext())
            {
                // Both 0 and -1 are skipped. Otherwise the code is 15 + sel, so key 1 (Mode0 text)
                // sends 16 and key 13 (Mode12 text) sends 28.
                if (sel != 0 && sel != -1)
                {
                    byte funcType = (byte)(15 + sel);
                    CANDeE5CmdProcessor.CreateByteFrame(iDevGroupCallbacksEnumerator.Current, 
                                                        8,
                                                        0x71,
                                                        funcType, CANFrameHelper.DebugKeysPos);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 最新协议中的内容显示：
    ///     动作开启/动作停止
    ///     SK6软件设置
    /// </summary>
    public class SK6SystemSettingsCmd : DeCommandBase
    {
        // 机组集合
        public List<IDeviceGroupCallback> SelDeviceGroups
        {
            get { return _iDeviceGroupCallbacks; }
        }
        protected List<IDeviceGroupCallback> _iDeviceGroupCallbacks = new List<IDeviceGroupCallback>();

        //主外机地址，初始化为主机地址
        private byte _masterODUAddr = 8;
        public byte MasterODUAddr
        {
            get { return _masterODUAddr; }
        }

        //当前选中的SK6调试模式，设为-1表示无选中
        private int _currDebugMode = -1;
        public int CurrDebugMode
        {
            get { return _currDebugMode; }
        }


        /// <summary>
        /// Fetched once at construction and indexed by group address in UpdateValue.
        /// </summary>
        private SortedNotifyDictionary<int, UIDeviceGroup> _deviceTreeData;
        /// <summary>
        /// Non-null only while the dialog opened by Execute is showing; UpdateValue uses this as
        /// its signal that a dialog is open.
        /// </summary>
        private SK6SystemSettingsDlg _dlg;

        /// <summary>
        /// cmd初始化。
        /// </summary>
        /// <param name="deCmdCallback"></param>
        public SK6SystemSettingsCmd(IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _deviceTreeData = deCmdCallback.GetDevicesTreeData();
        }

        #region public method
        /// <summary>
        /// 执行新命令。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog receives both the command callback and this command instance.
            _dlg = new SK6SystemSettingsDlg(_deCmdCallback, this);
            _dlg.Owner = this.Owner;
            _dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _dlg.ShowInTaskbar = false;
            _dlg.ShowDialog();
            // Cleared after ShowDialog returns, so value updates arriving later are ignored by
            // UpdateValue.
            _dlg = null;

            //执行命令会设置命令激活状态，执行完毕后取消激活状态
            _deCmdCallback.SetActiveCmd(null);
        }

        /// <summary>
        /// 设置活跃的命令解码类
        /// </summary>
        /// <param name="devGroups">null：取消活跃状态</param>
        /// <returns></returns>
        public void SetActiveCmd(List<IDeviceGroupCallback> devGroups)
        {
            // Only whether devGroups is null is checked; the list's contents are not read here.
            if (devGroups != null)  //激活
            {
                // The needed parameter indexes are emptied before this command is registered as
                // active.
                base.ParamIndexsNeed.Clear();

                _deCmdCallback.SetActiveCmd(this);
            }
            else
            {
                _deCmdCallback.SetActiveCmd(null);
            }
        }

        /// <summary>
        /// 参数值更新后，调用此方法更新界面
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="devAddr"></param>
        /// <param name="paramIndex"></param>
        /// <param name="val"></param>
        public override void UpdateValue<T>(int devAddr, int paramIndex, T val)
        {
            if (_dlg != null)   //判断对话框是否存在
            {
                // Example: devAddr 0x0521 selects group key 5 from the tree data and device
                // address 0x21.
                IDeviceGroupCallback devGroupCallback =
                     _deviceTreeData[(devAddr >> 8) & 0xFF];        //在地址高8位的机组地址
                if (devGroupCallback != null)                       //判断是否需要更新
                {
                    devGroupCallback.GetDispValue(devAddr & 0xFF, paramIndex);
                }
            }

        }

        /// <summary>
        /// 命令可执行状态。只为真实设备提供，模拟器不能执行
        /// </summary>
        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the event has a Source and IsGMV6 reports true; every other case
            // disables the command.
            if (e.Source != null && CAN.DevCmdCallback.IsGMV6())    //只有真实设备提供
            {
                e.CanExecute = true;                                        //真实设备始终提供
            }
            else
            {
                e.CanExecute = false;
            }
        }
        #endregion
    }
}
