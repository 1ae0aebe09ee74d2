/*
 * Drives a P7E debugging session from a WPF ribbon window: it opens the serial link through
 * CommunicationMgr, waits for P7EFrameHelper to report a unit id, then loads the protocol and
 * device XML metas for machine style 1 to 3, creates the database tables and shows the text page.
 * While monitoring, one timer samples curve values on the UI thread, a thread-pool timer queues
 * active devices for saving, and an always-running timer marks devices idle. Playback replays a
 * chosen database file through P7EDatabaseSourcePlaybackHelper. App.DbgContext.IsMonitoring is the
 * shared state that every command's CanExecute check and the lock and unlock logic read. Protocol
 * objects call back through IDeCommandCallback and ILockUI to add settings menu items and to lock
 * or unlock the UI.
 */
using InterfaceLib;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Threading;
using WPF.Themes;

namespace CentralACDebugger
{
    /// <summary>
    /// P7EMWindow.xaml 的交互逻辑
    /// </summary>
    public partial class P7EMWindow : Window, IDeCommandCallback, ILockUI
    {
        /// <summary>
        /// Created and initialised in the constructor; LoadNullProtocol makes the resolved protocol
        /// its next receiver, and the stop commands stop it.
        /// </summary>
        private CommunicationMgr _communicationMgr;
        /// <summary>
        /// Passed by ref to the protocol's InitializeUICmds and InitializeDebugPageContentEx, so
        /// the protocol can replace it; DbgContext_CurrentDevGroupChanged also overwrites it.
        /// </summary>
        protected IDeviceGroupCallback _dispDevGroup = null;

        /// <summary>
        /// Static flag that keeps ShowSerialPortOpenErrDlg to one open dialog at a time. It is true
        /// only while that modal dialog is showing.
        /// </summary>
        private static bool _isShowingSerialPortOpenErrDlg = false;

        /// <summary>
        /// Device store shared with SavingDataHelper, the protocol, the curve page and the playback
        /// helper; SavingData locks its SynObject while walking it.
        /// </summary>
        private Devices _devices = new Devices();

        /// <summary>
        /// Folder that InitTemplateProtocol and InitDeviceMeta scan for plain XML files before they
        /// fall back to fixed file names.
        /// </summary>
        private string _p7EDocsDir = AppConfig.ExecutableFilePath + "\\plugin\\protocol\\P7E\\";

        private string _canDocsDir = AppConfig.ExecutableFilePath + "\\plugin\\protocol\\CAN\\";

        /// <summary>
        /// Ticks on the UI thread. The constructor sets its interval in whole seconds, and
        /// StartMonitorJob and ClearMonitorJob start and stop it.
        /// </summary>
        private DispatcherTimer _curveSampleTimer = new DispatcherTimer();

        public CommunicationMgr CommMgr
        {
            get { return _communicationMgr; }
        }

        public Devices DeviceSet
        {
            get
            {
                return _devices;
            }
        }

        /// <summary>
        /// Started in the constructor and never stopped by the monitor commands, so idle detection
        /// runs in every monitoring state.
        /// </summary>
        private DispatcherTimer _devStaTimer = new DispatcherTimer();

        /// <summary>
        /// Static, so each new P7EMWindow replaces it. LoadNullProtocol hands it to the protocol as
        /// the binary data recorder, and Window_Closing closes it.
        /// </summary>
        protected static SavingDataHelper _savingDataHelper;

        public static SavingDataHelper SavDataHelper
        {
            get { return _savingDataHelper; }
            set
            {
                _savingDataHelper = value;
            }
        }

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, which
        /// is why SavingData takes the device lock and touches no controls.
        /// </summary>
        private System.Timers.Timer _savingTimer = new System.Timers.Timer();
        /// <summary>
        /// Ticks once a minute to refresh the running-time text from _startupTime.
        /// </summary>
        private DispatcherTimer _totalRunningTimeTimer = new DispatcherTimer();
        private DateTime _startupTime = DateTime.Now;  // Updated main window with monitor start time
        /// <summary>
        /// Set by LockInternalEx and cleared by UnLockInternalEx. While it is true,
        /// SetCurrentUIPage ignores every navigation request.
        /// </summary>
        protected bool _isUILocked = false;
        /// <summary>
        /// The page that was current when LockInternal ran; UnLockInternal navigates back to it.
        /// </summary>
        protected object _preLockedPage = null;
        /// <summary>
        /// Set only by the routed stop command. Once it is true, later starts in ExeStartMonitorCmd
        /// skip CreateDatabaseTables.
        /// </summary>
        protected bool _isStop;
        /// <summary>
        /// Flipped by OperatePlayback each time the start button is pressed during Replay.
        /// </summary>
        protected bool _isPlaybackPaused;
        /// <summary>
        /// Created in StartPlayback and set to null in StopPlayback. PlaybackSlider_ValueChanged
        /// and OperatePlayback dereference it during replay.
        /// </summary>
        internal P7EDatabaseSourcePlaybackHelper _playbackHelper;
        internal CurvePage _curvePage = new CurvePage();
        private P7EConnectionPage _connectionPage = new P7EConnectionPage();
        /// <summary>
        /// One shared instance. P7EProtHelper.Load fills it for every matching template file, and
        /// LoadDeviceMetaFile passes it into each device meta load.
        /// </summary>
        public ProtocolMeta protocolMeta = new ProtocolMeta();

        /// <summary>
        /// 创建数据库
        /// </summary>
        public void CreateDatabaseTables()
        {
            // With no table metas registered there is nothing to create, and the connection is
            // never opened.
            if (UnitDatabaseTableMetas.GetAllItems().Count == 0)
                return;

            using (OleDbConnection Conn = new OleDbConnection(App.DbgContext.ConnectionString))
            {
                try
                {
                    Conn.Open();
                    OleDbCommand dCmd = new OleDbCommand();
                    dCmd.Connection = Conn;
                    dCmd.CommandType = CommandType.Text;
                    Dictionary<string, UnitDatabaseTableMeta>.Enumerator ctEmt = (UnitDatabaseTableMetas.GetAllItems().GetEnumerator());
                    AppDebugInfoHelper.WriteLine("UnitDatabaseTableMetas count:" + UnitDatabaseTableMetas.GetAllItems().Count.ToString());
                    DatabaseAidTablesSavingHelper savTablesHelper = new DatabaseAidTablesSavingHelper();
                    while (ctEmt.MoveNext())
                    {
                        try
                        {
                            // Building the SQL is inside the per-table try, so an exception from
                            // one meta is logged and the loop moves on to the next table.
                            dCmd.CommandText = ctEmt.Current.Value.GetCreateTableSql(Conn);
                            try
                            {
                                // A table is recorded for savTablesHelper and its protocol meta id
                                // is stored only after its CREATE succeeds. On an OleDbException
                                // the SQL text and message are logged and the table is left out of
                                // both.
                                dCmd.ExecuteNonQuery();
                                savTablesHelper.Add(new TableColInfo() { TableName = ctEmt.Current.Value.Name, ColMetas = ctEmt.Current.Value.ColumnMetas });
                                DatabaseAidTableHelper.InsertTableProtMetaInfo(ctEmt.Current.Value.Name, ctEmt.Current.Value.ProtMeta.GetId());
                            }
                            catch (OleDbException excep2)
                            {
                                Trace.WriteLine(excep2.Message);
                                StringBuilder sbnfo = new StringBuilder();
                                sbnfo.Append("CreateDatabaseTables Fail:");
                                sbnfo.Append(dCmd.CommandText);
                                sbnfo.Append(excep2.Message);
                                AppDebugInfoHelper.WriteLine(sbnfo.ToString());
                            }

                        }
                        catch (Exception exp)
                        {
                            AppDebugInfoHelper.WriteLine("CreateDatabaseTables Fail:" + exp.Message);
                        }
                    }
                    // Started only after the loop, so the helper receives the full list of tables
                    // that were created successfully.
                    savTablesHelper.Start();
                    Conn.Close();
                }
                catch (Exception exp)
                {
                    Trace.WriteLine(exp.Message);
                    // Reached when the connection cannot be opened or an error escapes the
                    // per-table handlers; this ends the whole application instead of running
                    // without tables.
                    Application.Current.Shutdown();
                }

            }
        }

        /// <summary>
        /// 读取协议配置
        /// </summary>
        /// <param name="exeDir">当前执行文档</param>
        /// <param name="p7estyle">机型系列</param>
        private void InitTemplateProtocol(string exeDir, string p7estyle)
        {
            //读取解密文档
            String[] xmlFileNames = Directory.GetFiles(exeDir);
            // isDecrypt records whether a fixed file name is used instead of files found on disk.
            // Directory.GetFiles throws if exeDir does not exist, and that exception reaches the
            // caller. If the folder is empty, or no path contains both the style and ".xml", the
            // list is replaced by the single name "CXRes.<style>.xml" with isDecrypt true. For
            // example, style "P7E02" and a file "...\P7E02_a.xml" load that file with isDecrypt
            // false.
            bool isDecrypt = false;
            //重新整理文档，如果没有解密文档则读取加密文档
            if (xmlFileNames.Length == 0)
            {
                xmlFileNames = new string[1] { "CXRes." + p7estyle + ".xml" };
                isDecrypt = true;
            }
            else if (xmlFileNames.Length != 0)
            {
                // Becomes true when at least one path contains both the style and ".xml". The test
                // is a case-sensitive substring match, so a style string also matches longer names
                // that contain it.
                bool isSituation = false;
                for (int i = 0; i < xmlFileNames.Length; i++)
                {
                    if (xmlFileNames[i].Contains(p7estyle) && xmlFileNames[i].Contains(".xml"))
                    {
                        isSituation = true;
                    }
                }
                if (isSituation == false)
                {
                    xmlFileNames = new string[1] { "CXRes." + p7estyle + ".xml" };
                    isDecrypt = true;
                }
            }
            //读取文件
            int version = 0;
            string fileName = null;
            if (xmlFileNames != null)
            {
                foreach (string xmlFileName in xmlFileNames)
                {
                    // Every matching file is loaded into the same protocolMeta object and
                    // registered under its category, id and version. Several matches therefore
                    // leave protocolMeta holding the last one loaded.
                    if (xmlFileName.Contains(p7estyle) && xmlFileName.Contains(".xml"))
                    {
                        P7EProtHelper.Load(isDecrypt, xmlFileName, protocolMeta);
                        ProtocolMetas.AddProtocolMeta(protocolMeta.Catagory, protocolMeta.Id, protocolMeta.Version, protocolMeta);
                        try
                        {
                            // A version that does not parse as an integer is ignored, so version
                            // keeps its earlier value, which starts at 0.
                            version = Convert.ToInt32(protocolMeta.Version);
                        }
                        catch { }
                    }
                }
                // The newest P7E meta is taken as the one registered under the P7E key with device
                // "*" and the last version parsed. For example, version "3" looks up the key built
                // from "P7E", "*" and "3".
                ProtocolMetas.AddNewestProtocolMeta("P7E", ProtocolMetas.GetProtocolMeta(ProtUtil.GetKeyByProtTypeDevIdAndVersion("P7E", "*", version.ToString())));
            }
        }

        /// <summary>
        /// 读取设备配置
        /// </summary>
        /// <param name="exeDir">协议文档目录</param>
        private void InitDeviceMeta(string exeDir)
        {
            // Only machine styles 1, 2 and 3 build a key, in the form P7E_7E01_<style>; style 2
            // gives "P7E_7E01_2". The expected file name is put into missingFileNames first.
            string[] devFileNames = Directory.GetFiles(exeDir);
            List<string> missingFileNames = new List<string>();
            string devMetaKey = "";
            if (AppConfig.MachineStyleId == 1 || AppConfig.MachineStyleId == 2 || AppConfig.MachineStyleId == 3)
            {
                devMetaKey = string.Format("P7E_{0}_{1}", "7E01", AppConfig.MachineStyleId.ToString());
            }
            missingFileNames.Add(devMetaKey + ".xml");
            //先读取解密文档
            foreach (string devFileName in devFileNames)
            {
                if (devFileName.Contains(devMetaKey) && devFileName.Contains(".xml"))
                {
                    // The entry is crossed off only when the last path segment equals the expected
                    // name exactly. For "...\P7E_7E01_2.xml", "P7E_7E01_2.xml" is removed. Longer
                    // names that contain the key are still loaded, but they leave the entry in
                    // place.
                    missingFileNames.Remove(devFileName.Split(new char[] { '\\' }).Last());
                    LoadDeviceMetaFile(false, devFileName, devMetaKey);
                }
            }
            //没有解密文档时读取加密文档
            foreach (string missingFileName in missingFileNames)
            {
                // Any expected name not found on disk is loaded by bare name with isDecrypt true,
                // the same fallback InitTemplateProtocol uses.
                if (missingFileName.Contains(devMetaKey) && missingFileName.Contains(".xml"))
                {
                    LoadDeviceMetaFile(true, missingFileName, devMetaKey);
                }
            }
        }

        private void LoadDeviceMetaFile(bool isDecrypt, string fileName, string devMetaKey)
        {
            // Each file is parsed into a fresh DeviceMeta and TextUIMeta, with the template
            // protocolMeta supplied alongside them.
            DeviceMeta devMeta = new DeviceMeta();
            TextUIMeta textUIMeta = new TextUIMeta();
            P7EProtHelper.LoadDevMeta(isDecrypt, fileName, devMeta, textUIMeta, protocolMeta);
            foreach (string devId in devMeta.Ids)
            {
                // Ids that are empty, or a meta without DevVersion, register nothing. Every other
                // id registers the same meta under the same key again.
                if (!string.IsNullOrEmpty(devId) && !string.IsNullOrEmpty(devMeta.DevVersion))
                {
                    DeviceMetas.AddDevMeta(devMetaKey, devMeta);
                    try
                    {
                        // The device id is parsed as hexadecimal, so "7E" becomes 126 before it is
                        // mapped to the template category. Ids that do not parse are skipped
                        // silently.
                        DevIdMgr.Add(Convert.ToInt32(devId, 16), devMeta.TemplateProtocol.Catagory);
                    }
                    catch (Exception) { }
                    // Text UI metadata is registered only for metas that declare a standalone UI.
                    if (devMeta.IsStandaloneUI)
                    {
                        TextUIMetas.AddTextUIInfo(devMetaKey, textUIMeta);
                    }
                }
            }
        }

        public void InitProtocols(int id)
        {
            // ExeStartMonitorCmd passes the unit id reported by P7EFrameHelper. It is stored as
            // the machine style before any file lookup, because InitDeviceMeta reads it from
            // AppConfig.
            AppConfig.MachineStyleId = id; //机型系列

            // Only ids 1 to 3 map to a style name; any other id leaves it empty.
            string mP7EStyle = "";
            if (AppConfig.MachineStyleId == 1)
            {
                mP7EStyle = "P7E01";
            }
            else if (AppConfig.MachineStyleId == 2)
            {
                mP7EStyle = "P7E02";
            }
            else if (AppConfig.MachineStyleId == 3)
            {
                mP7EStyle = "P7E03";
            }

            //Initialize Template Protocol
            AppDebugInfoHelper.WriteLine("begin InitProtocols:LoadTemplateProtocol");
            // The template protocol is loaded before the device metas because LoadDeviceMetaFile
            // passes the filled protocolMeta into every device load.
            InitTemplateProtocol(_p7EDocsDir, mP7EStyle);

            //Initialize Device Meta
            AppDebugInfoHelper.WriteLine("begin InitProtocols:LoadDeviceMeta");
            InitDeviceMeta(_p7EDocsDir);
        }
        private TextPageP7E _textPageP7E = new TextPageP7E();
        /// <summary>
        /// Given to the protocol in LoadNullProtocol and to the playback helper in StartPlayback as
        /// their device-data update target.
        /// </summary>
        private UIDeviceDataUpdateHelper _iDevDataUpdateHelper = new UIDeviceDataUpdateHelper();

        // Added Time Info indication on main window.
        public void UpdateTimeTxtBlockContent(string strInfo)
        {
            // Writes the control directly, so it must run on the UI thread. OperatePlayback calls
            // it with an empty string to blank the time before a replay.
            timeInfoTxtBlock.Text = strInfo;
        }
        public void UpdateTimeTxtBlockContent(DateTime sampleTime)
        {
            // Ignored during Replay. Dispatcher.Invoke blocks the caller until the UI thread has
            // written the formatted time.
            if (App.DbgContext.IsMonitoring != MonitorStatus.Replay)
                this.Dispatcher.Invoke(new UpdateTimeTxtBlockContDelegate(UpdateTimeTxtBlockContInternal), sampleTime);
        }

        private void SavingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread each time the saving interval elapses.
            SavingData();
        }

        /// <summary>
        /// 起始连接时间总时间，分级
        /// </summary>
        void TotalRunningTimeTimer_Tick(object sender, EventArgs e)
        {
            if (sampleRunningInfoPanel.Visibility != Visibility.Collapsed)
            {
                // Shows whole minutes since the window was created, truncated. After 90.7 minutes
                // it shows 90 and the "Mins" text. Updates are skipped while playback has
                // collapsed the panel.
                totalRunningTimeTxtBlock.Text = ((int)(DateTime.Now - _startupTime).TotalMinutes).ToString() + " " + (string)AppResourcesDic.TryFindResource("Mins");
            }
        }
        private void InitOtherCmds()
        {
            // StartBtn runs RestartMonitor, which only returns to the connection page; the actual
            // start is ExeStartMonitorCmd.
            StartBtn.Command = RestartMonitor;
            StartPlaybackBtn.Command = StartPlaybackCmd;
            StopPlaybackBtn.Command = StopPlaybackCmd;

            OpenDataFolderBtn.Command = OpenDataFolderCmd;
            // Bindings are added at window level, so the CanExecute handlers, which read
            // IsMonitoring, decide whether each button is enabled.
            CommandBinding cbRestartMon = new CommandBinding(RestartMonitor, ExeRestartMonitorCmd, CanExeRestartMonitorCmd);
            CommandBinding cbpback = new CommandBinding(StartPlaybackCmd, ExeStartPlaybackCmd, CanExeStartPlaybackCmd);
            CommandBinding cbppback = new CommandBinding(StopPlaybackCmd, ExeStopPlaybackCmd, CanExeStopPlaybackCmd);
            CommandBinding cbFolderOp = new CommandBinding(OpenDataFolderCmd, ExeOpenDataFolderCmd, CanExeOpenDataFolderCmd);

            this.CommandBindings.Add(cbRestartMon);
            this.CommandBindings.Add(cbpback);
            this.CommandBindings.Add(cbppback);
            this.CommandBindings.Add(cbFolderOp);

            StopBtn.Command = StopMonitor;
            CommandBinding cbStopMon = new CommandBinding(StopMonitor, ExeStopMonitorCmd, CanExeStopMonitorCmd);
            this.CommandBindings.Add(cbStopMon);

            // Clearing ContextMenu removes the default right-click menu that ribbon controls
            // otherwise show.
            StartBtn.ContextMenu = null;
            StopBtn.ContextMenu = null;
            TextUIBtn.ContextMenu = null;
            CurveUIBtn.ContextMenu = null;
            SettingMenu.ContextMenu = null;
            HelpUIBtn.ContextMenu = null;
            StartPlaybackBtn.ContextMenu = null;
            StopPlaybackBtn.ContextMenu = null;
            OpenDataFolderBtn.ContextMenu = null;
            DatabaseDecryptBtn.ContextMenu = null;
        }
        private void StartSavingTimer()
        {
            // The helpers below start and stop the individual timers. The running-time timer is
            // not among them and runs for the life of the window.
            _savingTimer.Start();
        }
        private void StartCurveSampleTimer()
        {
            _curveSampleTimer.Start();
        }
        private void StartDevStaTimer()
        {
            _devStaTimer.Start();
        }
        private void StopCurveSampleTimer()
        {
            _curveSampleTimer.Stop();
        }

        private void StopDevStaTimer()
        {
            _devStaTimer.Stop();
        }

        private void StopSavingTimer()
        {
            _savingTimer.Stop();
        }
        private void ClearUI()
        {
            // Empties the device tree, each raw group's device set and then the group map, so no
            // stale devices survive into the next session or replay.
            DevTreePaneInfo.Clear();
            using (IEnumerator<KeyValuePair<ushort, RawDeviceGroup>> em = _devices.IpDevices.GetEnumerator())
            {
                while (em.MoveNext())
                {
                    em.Current.Value.DeviceSet.Clear();
                }

                using (IEnumerator<KeyValuePair<ushort, RawDeviceGroup>> enmr = _devices.IpDevices.GetEnumerator())
                {

                    while (enmr.MoveNext())
                    {
                        enmr.Current.Value.DeviceSet.Clear();
                    }

                    _devices.IpDevices.Clear();
                }
            }
            // With the current group set to null and the key to -1, AddCurveSamples and
            // DbgContext_CurrentDevGroupChanged do nothing until a new group is chosen.
            App.DbgContext.CurrentDeviceGroup = null;
            App.DbgContext.CurrentDeviceGroupKey = -1;

            if (_textPageP7E != null)
            {
                _textPageP7E.ResetUI();
            }
            if (_curvePage != null)
            {
                _curvePage.ResetUI();
            }
            // The argument is ignored; every settings menu item is removed, and protocols add
            // their items again through RegisterCmd.
            RemoveSettingsSubMenu(null);
        }

        /// <summary>
        /// 执行断开后运作方案
        /// </summary>
        /// <param name="hasClearedUI">检测是否进行了断开</param>
        private void ClearMonitorJob(bool hasClearedUI)
        {
            // Only a session that is running is moved to None and its curve and saving timers
            // stopped. The device status timer keeps running either way.
            if (App.DbgContext.IsMonitoring != MonitorStatus.None)
            {
                App.DbgContext.IsMonitoring = MonitorStatus.None;
                StopCurveSampleTimer();
                StopSavingTimer();
            }
            // The routed stop command passes false so the last values stay on screen; the start
            // path and the no-argument stop pass true to wipe them.
            if (hasClearedUI)
            {
                ClearUI();
            }
        }
        private void StartMonitorJob()
        {
            // The device status timer is not started here because it has been running since
            // construction.
            StartCurveSampleTimer();
            StartSavingTimer();
        }
        private void DbgContext_CurrentDevGroupChanged(object sender, EventArgs e)
        {
            // A null group and the group already cached are both ignored; otherwise the cache
            // follows DbgContext's current group.
            if (App.DbgContext.CurrentDeviceGroup == null)
            {
                return;
            }
            if ((object)_dispDevGroup == (object)App.DbgContext.CurrentDeviceGroup)
            {
                return;
            }
            _dispDevGroup = App.DbgContext.CurrentDeviceGroup;
        }

        /// <summary>
        /// 保存当前活动设备的数据
        /// </summary>
        private void SavingData()
        {
            // Runs on a thread-pool thread. The lock on SynObject keeps the groups and their
            // device sets from being walked while other code holding the same lock changes them.
            lock (_devices.SynObject)
            {
                List<Device> activeDevs = new List<Device>();
                using (IEnumerator<KeyValuePair<ushort, RawDeviceGroup>> groupEmt = _devices.IpDevices.GetEnumerator())
                {
                    while (groupEmt.MoveNext())
                    {
                        using (IEnumerator<KeyValuePair<int, Device>> devEmt = groupEmt.Current.Value.DeviceSet.GetEnumerator())
                        {
                            while (devEmt.MoveNext())
                            {
                                if (devEmt.Current.Value.IsActive)
                                {
                                    // A new Device is built from each active one, and the batch
                                    // holds these new objects.
                                    activeDevs.Add(new Device(devEmt.Current.Value));
                                }
                            }
                        }
                    }
                }
                // When no device is active, nothing is queued, so idle periods add no rows.
                if (activeDevs.Count != 0)
                {
                    DevDataSaveHelper.QueueDevSet(new SavingDevs() { DeviceSet = activeDevs, SampleTime = DateTime.Now });
                }
            }
        }
        private void CurveSampleTimer_Tick(object sender, EventArgs e)
        {
            // Curve samples are taken only while live monitoring is on; ConnectUI, Replay and None
            // all skip the tick.
            if (App.DbgContext.IsMonitoring != MonitorStatus.Monitor)
            {
                return;
            }

            AddCurveSamples(DateTime.Now);
        }
        public void AddCurveSamples(DateTime samplingTime)
        {
            if (App.DbgContext.CurrentDeviceGroup != null)
            {
                int[] curveIndexs = _curvePage.GetAllCurveIndexs();
                List<Tuple<int, double>> samples = new List<Tuple<int, double>>();
                for (int i = 0; i < curveIndexs.Length; i++)
                {
                    // A curve index carries the device address in bits 16 to 23. For example,
                    // 0x00030012 gives address 3.
                    int mdevAddr = (curveIndexs[i] >> 16) & 0xFF;
                    // Curves whose device is not present in the current group are skipped, and an
                    // empty sample list is never handed to the curve pane.
                    if (App.DbgContext.CurrentDeviceGroup.GetDevice(mdevAddr) != null)
                    {
                        samples.Add(new Tuple<int, double>(curveIndexs[i], App.DbgContext.CurrentDeviceGroup.GetParamDValue(curveIndexs[i])));
                    }
                }
                if (samples.Count != 0)
                    _curvePage.CurvePane.AddSample(samples, samplingTime);
            }
        }

        private void DevStaTimer_Tick(object sender, EventArgs e)
        {
            DateTime currTime = DateTime.Now;
            Dictionary<Device, UIDeviceGroup> toRemoveDevs = new Dictionary<Device, UIDeviceGroup>();
            // The casts assume the tree's collections are SortedDictionary instances. Any other
            // collection type throws InvalidCastException here.
            using (SortedDictionary<int, UIDeviceGroup>.Enumerator emt = ((SortedDictionary<int, UIDeviceGroup>)DevTreePaneInfo.DeviceTreeData).GetEnumerator())
            {
                while (emt.MoveNext())
                {
                    bool isActive = false;
                    using (SortedDictionary<int, Device>.Enumerator dem = ((SortedDictionary<int, Device>)emt.Current.Value.Devices).GetEnumerator())
                    {
                        while (dem.MoveNext())
                        {
                            // A device counts as idle once the whole seconds since its last sample
                            // exceed three status intervals. With a 5 s interval the limit is 15
                            // s, so 16 s marks it inactive and 15 s does not.
                            if ((int)(currTime - dem.Current.Value.DevInfo.SampleTime).TotalSeconds > AppConfig.DevIdleTimeInterval * 3)
                            {
                                dem.Current.Value.DevInfo.IsActive = false;
                                toRemoveDevs.Add(dem.Current.Value, emt.Current.Value);
                            }
                            else
                            {
                                isActive = true;
                            }
                        }
                        // A group stays active while at least one of its devices is inside the
                        // limit.
                        emt.Current.Value.IsActive = isActive;
                    }
                }
            }
            // As in CAN mode: idle units of the shown group are blanked, but not during replay.
            foreach (var dev in toRemoveDevs)
            {
                // Idle devices are picked up again on every tick, so the blanking repeats for as
                // long as they stay idle and belong to the displayed group.
                if (App.DbgContext.IsMonitoring != MonitorStatus.Replay && dev.Value == App.DbgContext.CurrentDeviceGroup)
                {
                    SetDisconnectedDevUIContent(dev.Key);
                }
            }
        }
        /// <summary>
        /// 断线后
        /// </summary>
        /// <param name="dev"></param>
        private void SetDisconnectedDevUIContent(Device dev)
        {
            // Only the text page is blanked; the curve page keeps its data.
            if (_textPageP7E != null)
            {
                _textPageP7E.SetDisconnectedDevUIContent(dev);
            }
        }
        #region Public Methods
        protected void SetConnectionPageInfo()
        {
            // Putting the state in ConnectUI stops UnLockInternalEx from unlocking. Passing a null
            // exclusion to LockInternalEx disables the whole settings menu.
            App.DbgContext.IsMonitoring = MonitorStatus.ConnectUI;
            LockInternalEx(null, null, 0);
        }
        /// <summary>
        /// 设置当前页面
        /// </summary>
        /// <param name="target"></param>
        public void SetCurrentUIPage(object target)
        {
            // While locked, every call is ignored. The constructor navigates to the connection
            // page through this method, and the lock it sets makes later calls here no-ops, so
            // leaving the connection page goes through SetCurrentUIPageInternal.
            if (_isUILocked)
            {
                return;
            }
            // CurrentPage changes only when the frame accepts the navigation, and navigating to
            // the current page does nothing.
            if (App.DbgContext.CurrentPage != target)
            {
                if (contentFrame.Navigate(target))
                {
                    App.DbgContext.CurrentPage = target;
                    if (target == _connectionPage)
                    {
                        SetConnectionPageInfo();
                    }

                }
            }
        }

        protected void SetCurrentUIPageInternal(object target)
        {
            // Skips the lock check. When it leaves the connection page it calls UnLockInternalEx,
            // which succeeds only if the state has already moved away from ConnectUI, as
            // LoadNullProtocol's Monitor state does during a start.
            if (contentFrame.Navigate(target))
            {
                if (App.DbgContext.CurrentPage == _connectionPage && target != _connectionPage)
                {
                    UnLockInternalEx();
                }
                App.DbgContext.CurrentPage = target;
                if (target == _connectionPage)
                    SetConnectionPageInfo();
            }
        }
        /// <summary>
        /// 设置通讯连接页
        /// </summary>
        public void SetConnectionPage()
        {
            // Navigates even if the connection page is already current and puts the state back to
            // ConnectUI. If the UI is already locked, the lock call returns without changing any
            // controls.
            if (contentFrame.Navigate(_connectionPage))
            {
                App.DbgContext.CurrentPage = _connectionPage;
                SetConnectionPageInfo();
            }
        }

        /// <summary>
        /// 在主线程更改当前页
        /// </summary>
        /// <param name="target"></param>
        protected void SetCurrUIPageFromNonUIThread(object target)
        {
            if (App.DbgContext.CurrentPage != target)
            {
                // Invoke blocks the calling thread until the page change has run on the UI thread.
                Application.Current.Dispatcher.Invoke(new SetCurrUIPageDelegate(SetCurrentUIPageInternal), target);
            }
        }

        public void AddDev(Device dev)
        {

            // Machine style 3 hides the settings menu and every other style shows it. This is
            // reapplied for each device added.
            if (AppConfig.MachineStyleId == 3)
            {
                SettingMenu.Visibility = Visibility.Collapsed;

            }
            else
            {
                SettingMenu.Visibility = Visibility.Visible;

            }


            if (_textPageP7E != null)
            {
                _textPageP7E.AddDev(dev);
            }
            if (_curvePage != null)
            {
                _curvePage.AddDev(dev);
            }
        }

        /// <summary>
        /// 向页面追加设备值
        /// </summary>
        public void UpdateDevValuesWithName<T>(string dispName, int devAddr, ushort beginIndex, T val, DateTime sampleTime) where T : IConvertible
        {
            if (_textPageP7E != null)
            {
                // Only the low byte of the address is passed on, so 0x0102 becomes 0x02.
                _textPageP7E.UpdateDevValues(dispName, devAddr & 0xFF, beginIndex, val, sampleTime);
            }
        }
        public void LoadNullProtocol()
        {

            IProtocol nullprotocol = null;
            // The protocol implementation is looked up from the current protocol's short name and
            // created through the singleton factory.
            string style = AppConfig.CurrentProtocol.ToShortString();
            string implName = AppConfig.GetIProtocolImplClassName(style);
            nullprotocol = SingletonObjFactory.CommObjMgr.GetInstanceByIFAndImpl("InterfaceLib.IProtocol", implName,
                style) as IProtocol;

            // The selected COM port is saved to the configuration before the protocol is wired up.
            AppConfigHelper.Save(new Dictionary<string, string>() { { "selComPortNO", AppConfig.CommunicationSettings.SelComPortNO } });
            App.DbgContext.SetDeviceCurveDataHelperConnectionString(App.DbgContext.ConnectionString);

            // The state changes to Monitor before any protocol wiring. This is what later allows
            // SetCurrentUIPageInternal to unlock the UI when it leaves the connection page.
            App.DbgContext.IsMonitoring = MonitorStatus.Monitor;
            if (nullprotocol != null)
            {
                nullprotocol.SetIDevices(_devices);
                nullprotocol.SetIDevDataUpdated(_iDevDataUpdateHelper);
                nullprotocol.SetIBinaryDataRecord(_savingDataHelper);
                if (_dispDevGroup != null)
                {
                    // InitializeUICmds may call back into RegisterCmd and the lock methods, and it
                    // can replace _dispDevGroup through the ref argument.
                    nullprotocol.InitializeUICmds(this, ref _dispDevGroup);
                }
                else
                {
                    nullprotocol.InitializeUICmds(this, ref _dispDevGroup);
                }
                nullprotocol.InitializeDebugPageContentEx(this, ref _dispDevGroup);
                // The protocol is stored under the "TestTool" key. The no-argument
                // ExeStopMonitorCmd checks Receivers before it detaches the receiver.
                App.DbgContext.Receivers["TestTool"] = nullprotocol;
                _communicationMgr.SetNextReceiver(nullprotocol);
            }
            // When the factory returns no protocol, the manager's next receiver ends up null.
            _communicationMgr.SetNextReceiver(nullprotocol);
        }
        #endregion

        #region Command Handling Methods
        private void CommunicationMgr_CommunicationStopped(object sender, EventArgs e)
        {
            // Stop is re-enabled whenever the communication manager reports that it stopped.
            if (StopBtn.IsEnabled == false)
            {
                StopBtn.IsEnabled = true;
            }
        }


        private void CurveUIBtn_Click(object sender, RoutedEventArgs e)
        {
            // Like the text page button below, this does nothing while the UI is locked.
            SetCurrentUIPage(_curvePage);
        }

        private void TextUIBtn_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentUIPage(_textPageP7E);
        }

        private delegate void AddSettingSubMenuDelegate(DeCommands cmds);
        private void AddSettingSubMenu(DeCommands commands)
        {
            // BeginInvoke only queues the work, so RegisterCmd returns before the items exist and
            // can be called from a thread that is not the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new AddSettingSubMenuDelegate(AddSettingSubMenuInternal), commands);
        }
        protected void AddSettingSubMenuInternal(DeCommands commands)
        {
            using (Dictionary<string, DeCommandBase>.Enumerator emt = (commands.TopCommands).GetEnumerator())
            {
                while (emt.MoveNext())
                {
                    // Each top command becomes one RibbonMenuItem whose header is looked up by key
                    // and whose Tag holds that key. The lock loops change only RibbonSplitMenuItem
                    // entries, so items added here follow SettingMenu.IsEnabled alone.
                    RibbonMenuItem mi = new RibbonMenuItem();
                    mi.Header = AppResourcesDic.TryFindResource(emt.Current.Key);
                    mi.Tag = emt.Current.Key;
                    mi.Command = DeCommandBase.Click;
                    // The routed Click command is bound on the item itself, so it runs that
                    // command's own handler. Owner lets the command reach this window.
                    mi.CommandBindings.Add(emt.Current.Value.CmdBinding);
                    mi.ContextMenu = null;
                    emt.Current.Value.Owner = this;
                    SettingMenu.Items.Add(mi);
                }
            }
        }
        protected void RemoveSettingsSubMenu(string commandGroupId)
        {

            // The argument is ignored and every item is removed.
            SettingMenu.Items.Clear();
        }
        public void RegisterCmd(DeCommands commands)
        {
            AddSettingSubMenu(commands);
        }
        /// <summary>
        /// This callback and the three below do nothing in this window.
        /// </summary>
        public void SetActiveCmd(DeCommandBase cmd)
        {
        }
        public void SetActiveWTCmd(DeCommandBase cmd)
        {
        }
        public void SetActiveHWPCmd(DeCommandBase cmd)
        {
        }
        public void SetActiveNewFANCmd(DeCommandBase cmd)
        {
        }
        public bool HasUIConverted()
        {
            return AppConfig.ConvertingInfo.HasUIConverted();
        }


        public void RegisterDebugPageContentEx<T>(string key, UIPartCreator<T> content) where T : new()
        {
        }
        #endregion
        public IDeviceGroupCallback GetDeviceGroupCallback()
        {
            // Returns the group cached from DbgContext, or the one the protocol set through the
            // ref argument.
            return _dispDevGroup;
        }
        public SortedNotifyDictionary<int, UIDeviceGroup> GetDevicesTreeData()
        {
            return DevTreePaneInfo.DeviceTreeData;
        }
        public ProtocolMeta GetNewestProtocolMeta(string protType)
        {
            return ProtocolMetas.GetNewestProtocolMeta(protType);
        }
        private void LockInternalEx(string excludingMenuGroupName, List<string> listCount, int num)
        {
            // Does nothing while already locked, so nested calls keep the first lock's menu state.
            if (_isUILocked)
            {
                return;
            }
            if (_textPageP7E != null)
            {
                _textPageP7E.Visibility = Visibility.Hidden;
            }
            if (_curvePage != null)
            {
                _curvePage.Visibility = Visibility.Hidden;
            }
            // With no exclusion the whole settings menu is disabled. With one, only the split item
            // whose Tag matches keeps its children listed in listCount, which are made visible;
            // its other children and every other split item are disabled.
            if (excludingMenuGroupName == null)
            {
                SettingMenu.IsEnabled = false;
            }
            else
            {
                for (int t = 0; t < (SettingMenu.Items).Count; t++)
                {
                    RibbonSplitMenuItem colT = (SettingMenu.Items)[t] as RibbonSplitMenuItem;
                    if (colT != null && (string)colT.Tag == excludingMenuGroupName)
                    {
                        for (int k = 0; k < (colT.Items).Count; k++)
                        {
                            RibbonMenuItem filtercoK = (colT.Items)[k] as RibbonMenuItem;
                            // listCount must not be null when an exclusion name is given,
                            // otherwise the first matching child throws NullReferenceException.
                            if (filtercoK != null && listCount.Contains((string)filtercoK.Tag))
                            {
                                filtercoK.Visibility = Visibility.Visible;
                            }
                            else if (filtercoK != null)
                            {
                                filtercoK.IsEnabled = false;
                            }
                        }
                    }
                    else if (colT != null)
                    {
                        colT.IsEnabled = false;
                    }
                }
            }

            // Both page buttons and SettingMenu are disabled in either branch, before the flag is
            // set.
            TextUIBtn.IsEnabled = false;
            CurveUIBtn.IsEnabled = false;
            SettingMenu.IsEnabled = false;
            _isUILocked = true;
        }
        private void LockInternal(string excludingMenuGroupName, List<string> listCount, int num)
        {
            LockInternalEx(excludingMenuGroupName, listCount, num);
            // The page is recorded after locking. Because LockInternalEx does not navigate, this
            // is the page that was current when Lock was called.
            _preLockedPage = App.DbgContext.CurrentPage;
        }

        private void UnLockInternalEx()
        {
            // Returns without changes while not locked or while the state is ConnectUI. This is
            // why anything that leaves the connection page must change the state first.
            if (_isUILocked == false || App.DbgContext.IsMonitoring == MonitorStatus.ConnectUI)
            {
                return;
            }
            if (_textPageP7E != null)
            {
                _textPageP7E.Visibility = Visibility.Visible;
            }
            if (_curvePage != null)
            {
                _curvePage.Visibility = Visibility.Visible;
            }

            if (SettingMenu.IsEnabled == false && App.DbgContext.IsMonitoring != MonitorStatus.Replay)
            {
                SettingMenu.IsEnabled = true;
            }
            // Enabled split items get all their children enabled again. Disabled split items are
            // re-enabled, but their children stay as they are until a later unlock.
            for (int j = 0; j < (SettingMenu.Items).Count; j++)
            {
                RibbonSplitMenuItem mi = (SettingMenu.Items)[j] as RibbonSplitMenuItem;
                if (mi != null && mi.IsEnabled)
                {
                    for (int t = 0; t < (mi.Items).Count; t++)
                    {
                        RibbonMenuItem mif = (mi.Items)[t] as RibbonMenuItem;
                        if (mif != null)
                        {
                            mif.IsEnabled = true;
                        }
                    }
                }
                else if (mi != null && mi.IsEnabled == false)
                {
                    mi.IsEnabled = true;
                }
            }

            TextUIBtn.IsEnabled = true;
            CurveUIBtn.IsEnabled = true;
            // SettingMenu ends enabled in every case that gets past the first check, Replay
            // included.
            SettingMenu.IsEnabled = true;
            _isUILocked = false;
        }
        private void UnLockInternal()
        {
            UnLockInternalEx();
            // The earlier unlock clears the flag, so this navigation is not ignored. If the unlock
            // returned early, the lock stays on and the navigation is dropped.
            if (_preLockedPage != null)
            {
                SetCurrentUIPage(_preLockedPage);
            }
        }

        public void Lock(string excludingMenuGroupName, List<string> listCount, int num)
        {
            // Runs synchronously on the UI thread, so a caller on another thread waits until the
            // controls have changed. The arguments are passed in LockDelegate's order.
            Application.Current.Dispatcher.Invoke(new LockDelegate(LockInternal), DispatcherPriority.Normal, excludingMenuGroupName, listCount, num);
        }

        public void UnLock()
        {
            // Invoke blocks the caller until UnLockInternal has finished on the UI thread.
            Application.Current.Dispatcher.Invoke(new UnLockDelegate(UnLockInternal), DispatcherPriority.Normal, new object[0]);
        }

        public bool IsMaskTopSecretPart()
        {
            // Returns true when the application is not registered.
            return !App.DbgContext.IsRegistered;
        }

        public int StyleIDNum()
        {
            return AppConfig.MachineStyleId;
        }

        public void SendCmd(int groupAddr, int devAddr, byte[] data)
        {
            _communicationMgr.Send(data);
        }

        public bool IsGMV6()
        {
            return App.DbgContext.IsGMV6;
        }
        public int LanguageIDNum()
        {
            int languageIDNum = 0;
            // Returns 0 for the Chinese locale id and 1 for every other language.
            if (AppConfig.LanguageId == LocaleInfo.ChsId)
            {
                languageIDNum = 0;
            }
            else
            {
                languageIDNum = 1;
            }
            return languageIDNum;
        }

        public string FindResource(string key)
        {
            // Returns text from AppResourcesDic, not from the window's own resource lookup.
            return AppResourcesDic.TryFindResource(key);
        }
        public void DispInfoDlg(string caption, string info)
        {
        }
        public void UpdateCurrentSampleTime(DateTime currSampleTime)
        {
            // TimeSpan.Seconds is only the seconds part (0 to 59), not the total. A difference of
            // 1.5 s gives 1 and updates the time, while exactly 60 s gives 0 and does not.
            if ((currSampleTime - App.DbgContext.CurrentSampleTime).Seconds != 0)
            {
                App.DbgContext.CurrentSampleTime = currSampleTime;
                UpdateTimeTxtBlockContent(currSampleTime);
            }

        }
        protected delegate void UpdateTimeTxtBlockContDelegate(DateTime sampleTime);
        protected void UpdateTimeTxtBlockContInternal(DateTime sampleTime)
        {
            // The sample time is shown to the second, for example 2000-01-02 03:04:05.
            timeInfoTxtBlock.Text = sampleTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public void SetSerialBus()
        {
            _communicationMgr.SetSerialBus();
        }

        #region int command

        /// <summary>
        /// These commands are static, so every window instance shares them; InitOtherCmds attaches
        /// handlers for the ones that buttons use.
        /// </summary>
        private static RoutedCommand StartPlaybackCmd = new RoutedCommand();
        private static RoutedCommand StopPlaybackCmd = new RoutedCommand();
        private static RoutedCommand StartMonitor = new RoutedCommand();
        private static RoutedCommand RestartMonitor = new RoutedCommand();
        private static RoutedCommand StopMonitor = new RoutedCommand();
        private static RoutedCommand CaptureScreenCmd = new RoutedCommand();
        private static RoutedCommand OpenDataFolderCmd = new RoutedCommand();
        private static RoutedCommand DatabaseDecryptCmd = new RoutedCommand();
        #endregion
        #region Window Event Handling
        protected delegate void SetCurrUIPageDelegate(object target);

        private delegate void LockDelegate(string excludingMenuGroupName, List<string> listCount, int num);
        private delegate void UnLockDelegate();
        public P7EMWindow()
        {
            // InitializeComponent must run first because the code below uses named controls such
            // as themes and TextUIBtn.
            InitializeComponent();
            P7EFrameHelper.BitsDT.Clear();
            P7EFrameHelper.CompDT.Clear();
            AppDebugInfoHelper.WriteLine("begin MainWindow init");
            themes.ItemsSource = ThemeManager.GetThemes();
            // The saving helper is created before the communication manager and the commands, so
            // LoadNullProtocol always has a recorder to pass on.
            _savingDataHelper = new SavingDataHelper(_devices);
            _communicationMgr = new CommunicationMgr(AppConfig.CommunicationSettings);
            _communicationMgr.Init();
            _communicationMgr.CommunicationStopped += new CommunicationMgr.CommunicationStoppedEventHandler(CommunicationMgr_CommunicationStopped);
            TextUIBtn.Visibility = System.Windows.Visibility.Collapsed;
            // Opens on the connection page, which locks the UI until a start or a playback unlocks
            // it.
            SetCurrentUIPage(_connectionPage);
            App.DbgContext.CurrentDevGroupChanged += new EventHandler(DbgContext_CurrentDevGroupChanged);
            _curveSampleTimer.Tick += new EventHandler(CurveSampleTimer_Tick);
            // Milliseconds are divided as integers into whole seconds, so 3000 gives 3 s and 1500
            // gives 1 s. The saving timer below uses the raw milliseconds instead.
            _curveSampleTimer.Interval = new TimeSpan(0, 0, AppConfig.CurveAndSaveSampleTimeInterval / 1000);

            _devStaTimer.Tick += new EventHandler(DevStaTimer_Tick);
            // The idle check runs every DevIdleTimeInterval seconds, and a device goes idle after
            // three of these intervals.
            _devStaTimer.Interval = new TimeSpan(0, 0, AppConfig.DevIdleTimeInterval);
            _devStaTimer.Start();

            _savingTimer.Interval = AppConfig.CurveAndSaveSampleTimeInterval;
            _savingTimer.Elapsed += new ElapsedEventHandler(SavingTimer_Elapsed);
            totalRunningTimeTxtBlock.Text = "0 " + (string)AppResourcesDic.TryFindResource("Mins");
            _totalRunningTimeTimer.Tick += new EventHandler(TotalRunningTimeTimer_Tick);
            _totalRunningTimeTimer.Interval = new TimeSpan(0, 1, 0);
            _totalRunningTimeTimer.Start();// Updated main window with already connect time

            InitOtherCmds();// Initialize some command for buttons
            AppDebugInfoHelper.WriteLine("Init MainWindow successful");
            _curvePage.Init(_devices);
            Title = "LCAC Debugger";
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Shutdown closes the saving helper and stops the serial monitor and any playback. It
            // then stops the static save and aid-table helpers, which are shared with the rest of
            // the program.
            if (_savingDataHelper != null)
            {
                _savingDataHelper.Close();
            }

            if (_communicationMgr != null)
            {
                _communicationMgr.StopMonitor();
            }
            if (_playbackHelper != null)
            {
                _playbackHelper.Stop();
            }
            DevDataSaveHelper.Stop();
            DatabaseAidTableHelper.Stop();
        }
        #endregion

        # region 运行
        /// <summary>
        /// The static handler reaches the window through Application.Current.MainWindow, so the
        /// main window must be a P7EMWindow. It only returns to the connection page and locks the
        /// UI.
        /// </summary>
        private static void ExeRestartMonitorCmd(object sender, ExecutedRoutedEventArgs e)
        {
            (Application.Current.MainWindow as P7EMWindow).SetConnectionPage();
        }
        private static void CanExeRestartMonitorCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is Control)
            {
                // Return to the connection page is allowed only once nothing is running, that is
                // in state None.
                if (App.DbgContext.IsMonitoring == MonitorStatus.None)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }
        public void ExeStartMonitorCmd(object sender, ExecutedRoutedEventArgs e)
        {
            AppDebugInfoHelper.WriteLine("Start Monitor...");

            // The previous protocol, if any, is reset before the old session's timers and UI are
            // cleared.
            IProtocol prot = _communicationMgr.GetNextReceiver();
            if (prot != null)
            {
                prot.Reset();
            }

            ClearMonitorJob(true);
            // ConnectUI holds the UI locked while the link is being set up.
            App.DbgContext.IsMonitoring = MonitorStatus.ConnectUI;

            // When the port is already open, connection and setup are skipped and only the sample
            // times and timers restart below.
            if (!CommMgr.IsComPortOpen())
            {
                try
                {
                    if (!CommMgr.StartMonitor())
                    {
                        ShowSerialPortOpenErrDlg();
                        return;
                    }
                    else
                    {
                        // LoadNullProtocol switches the state to Monitor and attaches the receiver
                        // that fills P7EFrameHelper.oduid.
                        LoadNullProtocol();

                        int connectingTime = 0;
                        // Polls every 100 ms while the connection page reports it is connecting
                        // and stops as soon as a unit id above 0 arrives. After 8000 ms, that is
                        // 80 polls, it gives up. Thread.Sleep blocks the calling thread for the
                        // whole wait. If IsConnecting is already false, the loop is skipped and
                        // oduid is used as it is.
                        while (P7EConnectionPage.IsConnecting == true)
                        {
                            if (P7EFrameHelper.oduid > 0)
                                break;
                            Thread.Sleep(100);
                            connectingTime += 100;
                            if (connectingTime >= 8000)
                            {

                                // On timeout the connecting flag is cleared and a
                                // language-specific warning is shown. The method then returns
                                // without starting the timers.
                                P7EConnectionPage.IsConnecting = false;
                                string caption = AppResourcesDic.TryFindResource("Warning");
                                string infors = "";
                                if (AppConfig.LanguageId == "zh-CN")
                                {
                                    infors = "连接失败，请确认：" + "\n" + "该机型为485通讯机型，" + "\n" + "数据转换器选择485，" + "\n" + "通讯线是否反接。";
                                }
                                else
                                {
                                    infors = "The connection failed,please confirm:" + "\n" + "the unit is 485 communication," + "\n" + "the data converter selects 485," + "\n" + "the communication line is reversed.";

                                }
                                InfoWindow warn = new InfoWindow(caption, infors, true, false);
                                warn.ShowDialog();
                                return;
                            }
                        }
                        // The reported unit id selects machine style 1 to 3 and therefore which
                        // protocol and device files are loaded.
                        InitProtocols(P7EFrameHelper.oduid);

                        if ((Application.Current.MainWindow as P7EMWindow)._isStop == false)
                        {
                            CreateDatabaseTables();
                        }

                        // Uses the internal navigation because the UI is locked. With the state
                        // already Monitor, leaving the connection page unlocks the UI.
                        SetCurrentUIPageInternal(_textPageP7E);
                    }
                }
                catch (IOException excep1)
                {
                    ShowSerialPortOpenErrDlg();
                    StringBuilder sbnfo = new StringBuilder();
                    sbnfo.Append("ExeStartMonitorCmd Error:");
                    sbnfo.Append(excep1.Message);
                    AppDebugInfoHelper.WriteLine(sbnfo.ToString());
                    return;
                }
            }
            App.DbgContext.CurrentSampleTime = DateTime.Now;

            // The start time and current sample time are set to the same value so both begin at
            // this moment.
            App.DbgContext.BgnSampleTime = App.DbgContext.CurrentSampleTime;

            StartMonitorJob();
            AppDebugInfoHelper.WriteLine("Start Monitor Successful");


        }
        public static void ShowSerialPortOpenErrDlg()
        {
            // A second call while the dialog is open, for example from another dispatcher event
            // during ShowDialog, returns at once.
            if (!_isShowingSerialPortOpenErrDlg)
            {
                string caption = AppResourcesDic.TryFindResource("Warning");
                string info;
                if (AppConfig.LanguageId == LocaleInfo.ChsId)
                {
                    info = "串口已被占用或不存在.请先关闭或选择其他串口!";
                }
                else
                {
                    info = "COM is used or does not exist. Please close it or select another COM!";
                }
                InfoWindow warn = new InfoWindow(caption, info, true, false);
                warn.Owner = Application.Current.MainWindow;
                warn.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                warn.ShowInTaskbar = false;
                _isShowingSerialPortOpenErrDlg = true;
                warn.ShowDialog();
                _isShowingSerialPortOpenErrDlg = false;
                AppDebugInfoHelper.WriteLine("Start Monitor Fail:SerialPortOpenError");
            }

        }

        private static void ExeStopMonitorCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes the port if it is open. It passes false to ClearMonitorJob so the last values
            // stay on screen, and it sets _isStop so later starts skip table creation.
            if ((Application.Current.MainWindow as P7EMWindow).CommMgr.IsComPortOpen())
            {
                (Application.Current.MainWindow as P7EMWindow).CommMgr.StopMonitor();
            }
            (Application.Current.MainWindow as P7EMWindow).ClearMonitorJob(false);
            AppDebugInfoHelper.WriteLine("Stop Monitor Successful");
            (Application.Current.MainWindow as P7EMWindow)._isStop = true;
        }
        public static void ExeStopMonitorCmd()
        {
            // This overload also detaches the receiver and wipes the UI, but it leaves _isStop
            // unchanged.
            if (App.DbgContext.Receivers.Count != 0)
            {
                ((Application.Current.MainWindow as P7EMWindow))._communicationMgr.SetNextReceiver(null);
            }
            if ((Application.Current.MainWindow as P7EMWindow).CommMgr.IsComPortOpen())
            {
                ((Application.Current.MainWindow as P7EMWindow)).CommMgr.StopMonitor();
            }
            ((Application.Current.MainWindow as P7EMWindow)).ClearMonitorJob(true);
            AppDebugInfoHelper.WriteLine("Stop Monitor Successful");
        }
        private static void CanExeStopMonitorCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stopping is allowed only during live monitoring.
            if (e.Source is Control && App.DbgContext.IsMonitoring == MonitorStatus.Monitor)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        #endregion


        private void ExeStartPlaybackCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // The same button starts, pauses or continues playback depending on the state.
            OperatePlayback();
        }
        private static void CanExeStartPlaybackCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is Control)
            {
                // Allowed from the connection page to begin a replay, and during Replay, where it
                // pauses or continues.
                if (App.DbgContext.IsMonitoring == MonitorStatus.ConnectUI || App.DbgContext.IsMonitoring == MonitorStatus.Replay)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        private void ExeStopPlaybackCmd(object sender, ExecutedRoutedEventArgs e)
        {
            // The state becomes None before the helper stops, so the curve timer and the Replay
            // checks elsewhere stop treating this as a replay.
            App.DbgContext.IsMonitoring = MonitorStatus.None;
            StartPlaybackBtn.LargeImageSource = new BitmapImage(new Uri("/CentralACDebugger;component/Images/startPlayback.png", UriKind.Relative));
            StartPlaybackBtn.Label = (string)TryFindResource("StartPlayback");
            (Application.Current.MainWindow as P7EMWindow).StopPlayback();


        }
        private static void CanExeStopPlaybackCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is Control && App.DbgContext.IsMonitoring == MonitorStatus.Replay)
            {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        private static void ExeOpenDataFolderCmd(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Opens Explorer on the database folder; any launch failure is only logged.
                Process.Start("Explorer", AppConfig.DatabaseBaseDir);
            }
            catch (Exception excep)
            {
                AppDebugInfoHelper.WriteLine(excep.Message);
            }
        }
        private static void CanExeOpenDataFolderCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is Control)
            {
                // Always executable when the event comes from a control.
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }


        private void StartPlayback()
        {
            // Old devices and pages are cleared so the replay starts empty. The path and interval
            // come from DbgContext, which OperatePlayback sets first.
            ClearUI();
            SetCurrentUIPage(_textPageP7E);
            _playbackHelper = new P7EDatabaseSourcePlaybackHelper(this, _devices, _iDevDataUpdateHelper, App.DbgContext.CurrentPlaybackDatabaseFilePath, App.DbgContext.CurrentPlaybackInterval);
            _playbackHelper.Start();
        }
        private void StopPlayback()
        {
            // Assumes a replay is active. The helper is stopped before the reference is dropped.
            _playbackHelper.Stop();
            _playbackHelper = null;
        }

        public void RemoveRawDeviceGroup(int devGroupNO)
        {
            // The group number is cast to ushort, so values above 65535 wrap; 65537 becomes 1.
            _devices.RemoveDevGroup((ushort)devGroupNO);
        }


        #region int
        private void DataBaseDecrypt_Click(object sender, RoutedEventArgs e)
        {
            // Opens modal and centred on this window, with no taskbar entry; the About dialog
            // below is opened the same way.
            DataBaseDecryptDlg dlg = new DataBaseDecryptDlg();
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowInTaskbar = false;
            dlg.ShowDialog();
        }
        private void AboutBtn_Click(object sender, RoutedEventArgs e)
        {
            AboutDlg aboutDlg = new AboutDlg();
            aboutDlg.Owner = this;
            aboutDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            aboutDlg.ShowInTaskbar = false;
            aboutDlg.ShowDialog();
        }
        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            string filePathChs = string.Empty;
            // Picks the Chinese or English PDF by language and opens it through the shell only if
            // the file exists. Launch errors are swallowed.
            if (AppConfig.LanguageId == LocaleInfo.ChsId)
            {
                filePathChs = AppConfig.ExecutableFilePath + "\\doc\\helpp7eChs.pdf";
            }
            else
            {
                filePathChs = AppConfig.ExecutableFilePath + "\\doc\\helpp7eEng.pdf";

            }
            if (File.Exists(filePathChs))
            {
                try { Process.Start(new ProcessStartInfo(filePathChs) { UseShellExecute = true }); }
                catch (Exception) { }
            }
        }
        #endregion
        #region int

        #endregion
        private void Ctrl_Click(object sender, RoutedEventArgs e)
        {

        }
        private void Window_Deactivated(object sender, EventArgs e)
        {

        }
        private void Window_Activated(object sender, EventArgs e)
        {
        }

        public void SetPlaybackSliderRange(int totalMins)
        {
            // The slider runs from 0 to totalMins, and the same number is shown as the total.
            PlaybackSlider.Maximum = totalMins;
            PlaybackSlider.Minimum = 0;
            totalRecordsContent.Text = totalMins.ToString();
        }
        public void SetPlaybackCurrPosTime(DateTime bgnTime)
        {
            playbackCurrrPos.Text = bgnTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public void ClearPlaybackCurrPosTime()
        {
            playbackCurrrPos.Text = "";
        }
        private void PlaybackSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Tag works as a flag: it must hold a bool, and it is true only while
            // IncPlaybackScrollbarPos moves the slider. Only user moves therefore seek.
            if ((bool)PlaybackSlider.Tag == false)
            {
                _curvePage.ResetCurvesBuffer();
                // The curve buffer is cleared before seeking. Convert.ToInt32 rounds halves to
                // even, so 2.5 seeks to 2. A null result leaves the position text unchanged.
                DateTime? pos = _playbackHelper.SetPlaybackBeginPos(Convert.ToInt32(e.NewValue));
                if (pos != null)
                {
                    SetPlaybackCurrPosTime((DateTime)pos);
                }
            }
        }
        /// <summary>
        /// Indication of hiding the time or showing time control.
        /// </summary>
        /// <param name="visibility"></param>
        public void SetPlaybackSliderVisible(Visibility visibility)
        {
            PlaybackPanel.Visibility = visibility;
            // The playback panel and the running-info panel swap places, and the running-time text
            // stops updating while its panel is collapsed.
            if (visibility == Visibility.Visible)
            {
                sampleRunningInfoPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                sampleRunningInfoPanel.Visibility = Visibility.Visible;
            }
        }
        public void IncPlaybackScrollbarPos(DateTime samplingTime)
        {
            // Tag is raised around the step so PlaybackSlider_ValueChanged does not seek. At
            // Maximum, WPF clamps the value, so it stops growing.
            PlaybackSlider.Tag = true;
            PlaybackSlider.Value += 1;
            PlaybackSlider.Tag = false;
            SetPlaybackCurrPosTime(samplingTime);
        }

        private void themes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void OperatePlayback()
        {
            if (App.DbgContext.IsMonitoring == MonitorStatus.Replay)
            {
                // Continuing shows the start image with the "PausePlayback" label, and pausing
                // shows the pause image with "ContinuePlayback".
                if (_isPlaybackPaused)
                {
                    StartPlaybackBtn.LargeImageSource = new BitmapImage(new Uri("/CentralACDebugger;component/Images/startPlayback.png", UriKind.Relative));
                    StartPlaybackBtn.Label = (string)TryFindResource("PausePlayback");
                    _playbackHelper.Continue();
                }
                else
                {
                    StartPlaybackBtn.LargeImageSource = new BitmapImage(new Uri("/CentralACDebugger;component/Images/pausePlayback.png", UriKind.Relative));
                    StartPlaybackBtn.Label = (string)TryFindResource("ContinuePlayback");
                    _playbackHelper.Pause();
                }
                _isPlaybackPaused = !_isPlaybackPaused;
                return;
            }
            PlaybackSettingDlg psdlg = new PlaybackSettingDlg();
            psdlg.Owner = Application.Current.MainWindow;
            psdlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            psdlg.ShowInTaskbar = false;
            // A new replay starts only when the dialog is confirmed and the chosen file exists;
            // otherwise the state stays unchanged.
            if (psdlg.ShowDialog() == true)
            {
                if (File.Exists(psdlg.databaseFilePath.Text))
                {
                    App.DbgContext.CurrentPlaybackDatabaseFilePath = psdlg.databaseFilePath.Text;
                    (Application.Current.MainWindow as P7EMWindow).UpdateTimeTxtBlockContent("");
                    // The path is split on backslashes and then on underscores to get the
                    // file-name parts used for the connection string below.
                    string[] stub = psdlg.databaseFilePath.Text.Split(new char[] { '\\' });
                    string[] segs = stub.Last().Split(new char[] { '_' });
                    string exten = Path.GetExtension(stub.Last());
                    try
                    {
                        // The database password is built from the second '_'-separated part of the
                        // chosen file name. For "a_b_c.mdb", segs[1] is "b". A name without '_'
                        // makes segs[1] throw, and that file is then not replayed.
                        App.DbgContext.SetDeviceCurveDataHelperConnectionString(string.Format(App.DbgContext.ConnectionFormatString, psdlg.databaseFilePath.Text, Utils.GenerateDbPwd(segs[1] + "Jalsato")));
                    }
                    catch (Exception ex)
                    {
                        AppDebugInfoHelper.WriteLine("OperatePlayback:" + ex.Message);
                        return;
                    }
                    // Replay must be set before UnLockInternalEx, which refuses to unlock while
                    // the state is still ConnectUI.
                    App.DbgContext.IsMonitoring = MonitorStatus.Replay;
                    StartPlaybackBtn.Label = (string)TryFindResource("PausePlayback");
                    (Application.Current.MainWindow as P7EMWindow).UnLockInternalEx();
                    (Application.Current.MainWindow as P7EMWindow).StartPlayback();
                }
            }
        }
    }
}
