/*
 * Main window of a CAN-based air-conditioner debugger: it loads protocol and device descriptions
 * from XML files, creates database tables, and then drives monitoring, playback and the page UI.
 * Starting a monitor opens the port behind a detecting receiver; when a protocol id arrives,
 * Dispatcher_ExProtocolIdGet swaps in the real protocol, wires it to the shared Devices set and
 * moves to the text page. Device values flow back through UpdateDevValuesWithName to the pages and
 * to the active command targets. Three DispatcherTimers and one System.Timers.Timer sample curves,
 * age out idle devices, count running minutes and queue database snapshots.
 * App.DbgContext.IsMonitoring holds the mode that the command guards and the lock/unlock logic
 * test.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Xml.Linq;
using System.Linq;
using NullProtocol;
using System.Threading;
using RegisterTool;
using System.Windows.Controls.Ribbon;
using System.Data.OleDb;
using System.Timers;
using System.Text;
using System.Windows.Threading;

using System.Windows.Controls.Primitives;

//
// MWindow.xaml 的交互逻辑
//
namespace CentralACDebugger
{											
	public partial class MWindow : Window, IDeCommandCallback, ILockUI
	{
        /// <summary>
        /// Communication manager built from AppConfig.CommunicationSettings in the constructor. Its
        /// next receiver is first the detecting dispatcher and later the detected protocol; the
        /// static command handlers reach it through Application.Current.MainWindow.
        /// </summary>
        private CommunicationMgr _communicationMgr;
        public CommunicationMgr CommMgr
        {
            get { return _communicationMgr; }
        }
        /// <summary>
        /// Device group that was last displayed. The group-changed handler and UpdateDevSummary
        /// compare it with App.DbgContext.CurrentDeviceGroup so that they can skip work when the
        /// selection has not changed. It is also handed to the protocol as the group callback.
        /// </summary>
        protected IDeviceGroupCallback _dispDevGroup;

        private Devices _devices = new Devices();
        public Devices DeviceSet
        {
            get { return _devices; }
        }

	    /// <summary>
	    /// Summary rows shown in DevSummaryPane, keyed by int. UpdateDevSummary replaces or clears
	    /// this dictionary, and the tree selection handler then binds it as ItemsSource.
	    /// </summary>
	    private Dictionary<int, DevSummaryListItem> _devSummaryListData;

        /// <summary>
        /// A single instance is shared by the live protocol (SetIDevDataUpdated) and the playback
        /// helper, so live and replayed data arrive through the same update path.
        /// </summary>
        private UIDeviceDataUpdateHelper _iDevDataUpdateHelper = new UIDeviceDataUpdateHelper();

        /// <summary>
        /// Static so that other windows can reach it through SavDataHelper. It is created in the
        /// constructor around _devices, given to the protocol as the binary data recorder and
        /// closed in Window_Closing.
        /// </summary>
        protected static SavingDataHelper _savingDataHelper;
        public static SavingDataHelper SavDataHelper
        {
            get { return MWindow._savingDataHelper; }
            set { MWindow._savingDataHelper = value; }
        }

        private String _p7EDocsDir = AppConfig.ExecutableFilePath + "\\plugin\\protocol\\P7E\\";
        private String _canDocsDir = AppConfig.ExecutableFilePath + "\\plugin\\protocol\\CAN\\";

        /// <summary>
        /// Static guard. While one serial-port error dialog is open modally, any further failure
        /// returns instead of stacking a second dialog.
        /// </summary>
        private static Boolean _isShowingSerialPortOpenErrDlg = false;
			
        /// <summary>
        /// Set by LockInternalEx and cleared by UnLockInternalEx. While it is true,
        /// SetCurrentUIPage ignores page switches.
        /// </summary>
        protected Boolean _isUILocked = false;
        /// <summary>
        /// Page that was current when LockInternal ran. UnLockInternal navigates back to it after
        /// unlocking.
        /// </summary>
        protected Object _preLockedPage = null;

        protected Boolean _isStop = false;

        /// <summary>
        /// Ticks only add samples while IsMonitoring is Monitor. It is started by StartMonitorJob
        /// and stopped by ClearMonitorJob.
        /// </summary>
        private DispatcherTimer _curveSampleTimer;
		private DispatcherTimer _devStaTimer;
        /// <summary>
        /// System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than the UI thread.
        /// For that reason SavingData takes the device lock and the warning dialog is marshalled to
        /// the dispatcher.
        /// </summary>
        private System.Timers.Timer _savingTimer = new System.Timers.Timer();
		
		private DispatcherTimer _totalRunningTimeTimer;
        /// <summary>
        /// Fixed when the window is constructed; the running-time text counts whole minutes from
        /// here.
        /// </summary>
        private DateTime _startupTime = DateTime.Now;

        /// <summary>
        /// Toggled by OperatePlayback on each press during Replay: true means the helper is paused
        /// and the next press continues it.
        /// </summary>
        protected Boolean _isPlaybackPaused;
        protected DatabaseSourcePlaybackHelper _playbackHelper;

        /// <summary>
        /// Static routed commands, bound to the ribbon buttons and to handlers in InitOtherCmds.
        /// </summary>
        private static RoutedCommand StartPlaybackCmd = new RoutedCommand();
        private static RoutedCommand StopPlaybackCmd = new RoutedCommand();
        private static RoutedCommand StartMonitor = new RoutedCommand();
        private static RoutedCommand RestartMonitor = new RoutedCommand();
        private static RoutedCommand StopMonitor = new RoutedCommand();
        private static RoutedCommand CaptureScreenCmd = new RoutedCommand();
        private static RoutedCommand ChangeDatabaseSavingPathCmd = new RoutedCommand();
        private static RoutedCommand OpenDataFolderCmd = new RoutedCommand();
        private static RoutedCommand DatabaseDecryptCmd = new RoutedCommand();

        /// <summary>
        /// Each page is created once and kept for the window's lifetime. Navigation and ClearUI
        /// reuse these instances instead of building new ones.
        /// </summary>
        private TextPage _textPage = new TextPage();
        private CurvePage _curvePage = new CurvePage();
        private DebugPage _debugPage = new DebugPage();
        private ConnectionPage _connectionPage = new ConnectionPage();

		private ListPane _devSummaryPane = new ListPane();

        /// <summary>
        /// The setup order matters: the communication manager, protocols and tables exist before
        /// the connection page is shown, and that page locks the UI. The timers are then created,
        /// with only the device-status and running-time timers started here.
        /// </summary>
        public MWindow()
        {
            InitializeComponent();
            Title = "VRF Debugger";

            // The register buttons only appear when AppConfig.IsDecrypted is true.
            if (!AppConfig.IsDecrypted)
            {
				  FetchRegisterInfoBtn.Visibility	= System.Windows.Visibility.Collapsed;
                RegisterProductBtn.Visibility	= System.Windows.Visibility.Collapsed;
            }

            AppDebugInfoHelper.WriteLine("begin MainWindow init");
			
			// The register code is computed once from the CPU id and later shown by
			// FetchRegisterInfoBtn_Click.
			string strEncryptedCPUID1 = RSAHelper.GetCpuID();
			registerCode = RSAHelper.EncodeBase64("utf-8", strEncryptedCPUID1);


            themes.ItemsSource =  WPF.Themes.ThemeManager.GetThemes();
 
            _savingDataHelper = new SavingDataHelper(_devices);

            // Init runs before the CommunicationStopped subscription, so the handler is attached
            // to an initialised manager.
            _communicationMgr = new CommunicationMgr(AppConfig.CommunicationSettings);
            _communicationMgr.Init();

            _communicationMgr.CommunicationStopped += new CommunicationMgr.CommunicationStoppedEventHandler(CommunicationMgr_CommunicationStopped);

            AppDebugInfoHelper.WriteLine("begin InitProtocols");
            InitProtocols();
            AppDebugInfoHelper.WriteLine("InitProtocols successful");

            AppDebugInfoHelper.WriteLine("begin InitOtherConfig");
            AppDebugInfoHelper.WriteLine("InitOtherConfig successful");

            AppDebugInfoHelper.WriteLine("beging CreateDatabaseTables successful");
            CreateDatabaseTables();
            AppDebugInfoHelper.WriteLine("CreateDatabaseTables successful");

            // The first page is the connection page. SetCurrentUIPage reaches
            // SetConnectionPageInfo, which sets ConnectUI mode and locks the page buttons.
            SetCurrentUIPage(_connectionPage);
            App.DbgContext.CurrentDevGroupChanged += new EventHandler(DbgContext_CurrentDevGroupChanged);

            // Summary items are KeyValuePairs, so the pane shows each item's Value.Content.
            DevSummaryPane.DisplayMemberPath = "Value.Content";

            _curveSampleTimer = new DispatcherTimer();
            _curveSampleTimer.Tick += new EventHandler(CurveSampleTimer_Tick);
            // The config value is in milliseconds but this TimeSpan takes whole seconds, so
            // integer division truncates: 2500 ms gives a 2 s tick.
            _curveSampleTimer.Interval = new TimeSpan(0,0,(AppConfig.CurveAndSaveSampleTimeInterval / 1000));

            _devStaTimer = new DispatcherTimer();
            _devStaTimer.Tick += new EventHandler(DevStaTimer_Tick);
            // The interval is DevIdleTimeInterval seconds. DevStaTimer_Tick marks devices idle
            // after six of these intervals.
            _devStaTimer.Interval = new TimeSpan(0,0,AppConfig.DevIdleTimeInterval);
            _devStaTimer.Start();

            // System.Timers.Timer takes milliseconds, so the same config value is used without
            // conversion. It only starts with a monitor job.
            _savingTimer.Interval = AppConfig.CurveAndSaveSampleTimeInterval;
            _savingTimer.Elapsed += new ElapsedEventHandler(SavingTimer_Elapsed);

            totalRunningTimeTxtBlock.Text = "0 " + AppResourcesDic.TryFindResource("Mins");
            _totalRunningTimeTimer = new DispatcherTimer();
            _totalRunningTimeTimer.Tick += new EventHandler(_totalRunningTimeTimer_Tick);
            // Ticks once a minute to refresh the running-time text.
            _totalRunningTimeTimer.Interval = new TimeSpan(0, 1, 0);
            _totalRunningTimeTimer.Start();

            InitOtherCmds();
            InitAppDictionary();
			
            PlaybackPanel.Visibility = System.Windows.Visibility.Collapsed;
            // An unregistered copy (see IsMaskTopSecretPart) hides the curve page button.
            if (this.IsMaskTopSecretPart())
            {
                CurveUIBtn.Visibility = System.Windows.Visibility.Collapsed;
            }

            AppDebugInfoHelper.WriteLine("Init MainWindow successful");
           // The curve page receives the shared Devices set last, after all other setup has
           // finished.
           _curvePage.Init(_devices);
        }

        /// <summary>
        /// Shows whole minutes since startup, for example 125.7 elapsed minutes displays "125". The
        /// text is left alone while the running-info panel is collapsed, which happens during
        /// playback.
        /// </summary>
        void _totalRunningTimeTimer_Tick(object sender, EventArgs e)
        {
            if (sampleRunningInfoPanel.Visibility != System.Windows.Visibility.Collapsed)
            {
                totalRunningTimeTxtBlock.Text = ((int)(DateTime.Now - _startupTime).TotalMinutes).ToString() + " " 
                    + AppResourcesDic.TryFindResource("Mins");
            }
		}


        #region initialization

        /// <summary>
        /// Stores localized names for four keys in AppDictionary. When a resource lookup returns
        /// null, the key itself is used as the text.
        /// </summary>
        private void InitAppDictionary()
        {
            AppDictionary.Items["System"] = AppResourcesDic.TryFindResource("System") == null ? "System" : AppResourcesDic.TryFindResource("System");
            AppDictionary.Items["BACNetGW"] = AppResourcesDic.TryFindResource("BACNetGW") == null ? "BACNetGW" : AppResourcesDic.TryFindResource("BACNetGW");
            AppDictionary.Items["IOController"] = AppResourcesDic.TryFindResource("IOController") == null ? "IOController" : AppResourcesDic.TryFindResource("IOController");
            AppDictionary.Items["ModbusGW"] = AppResourcesDic.TryFindResource("ModbusGW") == null ? "ModbusGW" : AppResourcesDic.TryFindResource("ModbusGW");
        }

        /// <summary>
        /// Executes the StartMonitor routed command with this window as the target.
        /// </summary>
        public void MonitorStart()
        {
            StartMonitor.Execute(null, this);
        }
        #endregion

        /// <summary>
        /// Shows the warning without blocking (Show, not ShowDialog), owned by the application's
        /// main window. It must run on the UI thread.
        /// </summary>
        protected void DisplayDatabaseSaveWarningDlg()
        {
            string caption = FindResource("Warning");
            string warningText = FindResource("DatabaseSaveWarningInfo");

            InfoWindow warningWin = new InfoWindow(caption, warningText, true, true);
            warningWin.Owner = System.Windows.Application.Current.MainWindow;
            warningWin.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            warningWin.ShowInTaskbar = false;
            warningWin.Show();
        }

        protected delegate void DisplayDatabaseSaveWarningDlgDelegate();
        /// <summary>
        /// Synchronously marshals DisplayDatabaseSaveWarningDlg to the UI dispatcher, because
        /// SavingTimer_Elapsed calls this from a timer thread.
        /// </summary>
        protected void DisplayDatabaseSaveWarningDlgInternal()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                new DisplayDatabaseSaveWarningDlgDelegate(
                    this.DisplayDatabaseSaveWarningDlg)
                , System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Chooses the group to save on first use, then snapshots it. DatabaseSavingDevGroupAddr of
        /// -1 means no group is chosen yet.
        /// </summary>
        private void SavingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (App.DbgContext.DatabaseSavingDevGroupAddr == -1)
            {
                if (DevTreePaneInfo.DeviceTreeData.Count != 0)
                {
                    // When the first tree key is 127, that group is picked automatically and
                    // saving starts in the same tick.
                    if (DevTreePaneInfo.DeviceTreeData.First().Key == 127)
                    {
                        App.DbgContext.DatabaseSavingDevGroupAddr = DevTreePaneInfo.DeviceTreeData.First().Key;
                    }
                    else
                    {
                        // Otherwise the warning is shown once per session, and
                        // HasDatabaseSavingWarningDlgDisplayed blocks repeats until a group is
                        // chosen in DatabaseSavingSetting_Click.
                        if (DevTreePaneInfo.DeviceTreeData.Count != 0
                            && !App.DbgContext.HasDatabaseSavingWarningDlgDisplayed)
                        {
                            DisplayDatabaseSaveWarningDlgInternal();
                            App.DbgContext.HasDatabaseSavingWarningDlgDisplayed = true;
                        }
                    }
                }
            }

            // Re-checked here so that a group assigned a few lines above is saved without waiting
            // for the next tick.
            if (App.DbgContext.DatabaseSavingDevGroupAddr != -1)
            {
                SavingData();
            }
        }
        /// <summary>
        /// The template protocol is loaded before the device metas, from the same CAN directory.
        /// </summary>
        private void InitProtocols()
        {
            AppDebugInfoHelper.WriteLine("begin InitProtocols:LoadTemplateProtocol");
            this.InitTemplateProtocol(_canDocsDir);

            AppDebugInfoHelper.WriteLine("begin InitProtocols:LoadDeviceMeta");
            this.InitDeviceMeta(_canDocsDir);
        }

        /// <summary>
        /// Wires ribbon buttons to routed commands and their Execute/CanExecute handlers, then
        /// strips the ribbon's default context menus.
        /// </summary>
        private void InitOtherCmds()
        {
            #region bind commands

            StartBtn.Command = RestartMonitor;
            StartPlaybackBtn.Command = StartPlaybackCmd;
            StopPlaybackBtn.Command = StopPlaybackCmd;
            CapturingScreenBtn.Command = CaptureScreenCmd;
            this.databaseSavingPathMenuItem.Command = ChangeDatabaseSavingPathCmd;
            OpenDataFolderBtn.Command = OpenDataFolderCmd;
            
            #endregion

            #region add cmd binding

            // Each CanExecute handler gates its button on IsMonitoring, so WPF enables and
            // disables the buttons as the mode changes.
            CommandBinding cmdBinding1 = new CommandBinding(RestartMonitor, ExeRestartMonitorCmd, CanExeRestartMonitorCmd);
            CommandBinding cmdBinding2 = new CommandBinding(StartPlaybackCmd, this.ExeStartPlaybackCmd, CanExeStartPlaybackCmd);
            CommandBinding cmdBinding3 = new CommandBinding(StopPlaybackCmd, this.ExeStopPlaybackCmd, CanExeStopPlaybackCmd);
            CommandBinding cmdBinding4 = new CommandBinding(CaptureScreenCmd, ExeCaptureScreenCmd, CanExeCaptureScreenCmd);
            CommandBinding cmdBinding5 = new CommandBinding(ChangeDatabaseSavingPathCmd, ExeChangeDatabaseSavingPathCmd, CanExeChangeDatabaseSavingPathCmd);
            CommandBinding cmdBinding6 = new CommandBinding(OpenDataFolderCmd, ExeOpenDataFolderCmd, CanExeOpenDataFolderCmd);
            this.CommandBindings.Add(cmdBinding1);
            this.CommandBindings.Add(cmdBinding2);
            this.CommandBindings.Add(cmdBinding3);
            this.CommandBindings.Add(cmdBinding4);
            this.CommandBindings.Add(cmdBinding5);
            this.CommandBindings.Add(cmdBinding6);

            StopBtn.Command = StopMonitor;
            CommandBinding cmdBinding7 = new CommandBinding(StopMonitor, ExeStopMonitorCmd, CanExeStopMonitorCmd);
            this.CommandBindings.Add(cmdBinding7);
            #endregion

            #region remove context menu

            // Null context menus suppress the ribbon's right-click menu on these controls.
            this.StartBtn.ContextMenu = null;
            this.StopBtn.ContextMenu = null;
            this.TextUIBtn.ContextMenu = null;
            this.CurveUIBtn.ContextMenu = null;
            this.DebugUIBtn.ContextMenu = null;
            this.SettingMenu.ContextMenu = null;
            this.ConfigUIBtn.ContextMenu = null;
            this.HelpUIBtn.ContextMenu = null;
            this.StartPlaybackBtn.ContextMenu = null;
            this.StopPlaybackBtn.ContextMenu = null;
            this.CapturingScreenBtn.ContextMenu = null;
            this.OpenDataFolderBtn.ContextMenu = null;

            // Every item of ConfigUIBtn and HelpUIBtn must be a RibbonMenuItem, because the cast
            // result is used without a null check.
            for (int i = 0; i < ConfigUIBtn.Items.Count; i++)
            {
                (this.ConfigUIBtn.Items[i] as RibbonMenuItem).ContextMenu = null;
            }

            for (int i = 0; i < HelpUIBtn.Items.Count; i++)
            {
                (this.HelpUIBtn.Items[i] as RibbonMenuItem).ContextMenu = null;
            }
            #endregion
        }

        /// <summary>
        /// These wrappers pair with StartMonitorJob and ClearMonitorJob; the device-status timer is
        /// instead started in the constructor.
        /// </summary>
        private void StartSavingTimer()
        {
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

        /// <summary>
        /// Removes every device and group from the tree and the shared Devices set, clears the
        /// current group selection, resets the three pages and empties the settings menu.
        /// Monitoring and playback both start from this state.
        /// </summary>
        private void ClearUI()
        {
            DevTreePaneInfo.Clear();

            foreach (var ipDev in _devices.IpDevices)
            {
                ipDev.Value.DeviceSet.Clear();
            }

            foreach (var ipDev in _devices.IpDevices)
            {
                ipDev.Value.DeviceSet.Clear();
            }

            //从Root节点中删除所有节点
            _devices.IpDevices.Clear();
            // Key -1 marks "no group", matching the -1 checks elsewhere.
            App.DbgContext.CurrentDeviceGroup = null;
            App.DbgContext.CurrentDeviceGroupKey = -1;

            if (null != this._textPage)
            {
                this._textPage.ResetUI();
            }

            if (null != this._curvePage)
            {
                this._curvePage.ResetUI();
            }

            if (null != this._debugPage)
            {
                this._debugPage.ResetUI();
            }

            // Protocol command menus are added again by RegisterCmd once a protocol registers
            // them.
            RemoveSettingsSubMenu(null);
        }

        /// <summary>
        /// The timers are only stopped when some mode is active, and the mode is reset to None
        /// first so that ticks already queued return early. The UI is cleared only when the caller
        /// asks, so a plain stop keeps the last data on screen.
        /// </summary>
        private void ClearMonitorJob(Boolean hasClearedUI)
        {
            if (App.DbgContext.IsMonitoring != MonitorStatus.None)
            {
                App.DbgContext.IsMonitoring = MonitorStatus.None;
                StopCurveSampleTimer();
                StopSavingTimer();
            }

            if (hasClearedUI)
            {
                ClearUI();
            }
        }

        /// <summary>
        /// Clears the UI before starting the curve and saving timers, so the first samples cover
        /// only freshly received devices.
        /// </summary>
        private void StartMonitorJob()
        {
            ClearUI();
            StartCurveSampleTimer();
            StartSavingTimer();
        }

        /// <summary>
        /// Creates one table per UnitDatabaseTableMetas entry on the context's connection. Tables
        /// created successfully are recorded through the aid-table helpers.
        /// </summary>
        private void CreateDatabaseTables()
        {
			// With no table metas the method returns before any connection is opened.
			if (UnitDatabaseTableMetas.GetAllItems().Count == 0)
                return;

            // The using block disposes the connection even when Shutdown is triggered from the
            // catch.
            using (OleDbConnection excuteConn = new OleDbConnection(App.DbgContext.ConnectionString))
            {
                try
                {
                    excuteConn.Open();

                    OleDbCommand excuteCmd = new OleDbCommand();
                    excuteCmd.Connection = excuteConn;
                    excuteCmd.CommandType = System.Data.CommandType.Text;
                    AppDebugInfoHelper.WriteLine("UnitDatabaseTableMetas count:" + UnitDatabaseTableMetas.GetAllItems().Count.ToString());

					DatabaseAidTablesSavingHelper databaseAidTablesSavingHelper = new DatabaseAidTablesSavingHelper();
					
                    foreach (var pair in UnitDatabaseTableMetas.GetAllItems())
                    {
                        try
                        {
                            // One command object is reused, with only its text swapped per table.
                            excuteCmd.CommandText = pair.Value.GetCreateTableSql(excuteConn);
                            try
                            {
                                excuteCmd.ExecuteNonQuery();
								
								// Only tables whose CREATE succeeded reach this bookkeeping. A
								// failure such as an existing table is logged and the loop moves
								// on.
								TableColInfo tableColInfo = new TableColInfo();
								tableColInfo.TableName = pair.Value.Name;
								tableColInfo.ColMetas = pair.Value.ColumnMetas;
								databaseAidTablesSavingHelper.Add(tableColInfo);
								
								DatabaseAidTableHelper.InsertTableProtMetaInfo(pair.Value.Name, pair.Value.ProtMeta.GetId()); 
                            }
                            catch (OleDbException e)
                            {
                                Trace.WriteLine(e.Message);
                                StringBuilder sb = new StringBuilder();
                                sb.Append("CreateDatabaseTables Fail:");
                                sb.Append(excuteCmd.CommandText);
                                sb.Append(e.Message);
                                AppDebugInfoHelper.WriteLine(sb.ToString());
                            }
                            
                        }
                        catch (Exception e)
                        {
                            AppDebugInfoHelper.WriteLine("CreateDatabaseTables Fail:" + e.Message);
                        }
                    }
					// The aid-table helper is started once every table has been attempted.
					databaseAidTablesSavingHelper.Start();
					excuteConn.Close();
                }
                catch
                {
                    // Any failure outside the per-table handlers, for example the connection
                    // failing to open, shuts the whole application down.
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }
		/// <summary>
		/// Register code for this machine, computed in the constructor and shown by
		/// FetchRegisterInfoBtn_Click.
		/// </summary>
		private String registerCode;
		
		protected delegate void AddSettingSubMenuDelegate(DeCommands cmds);
      

        /// <summary>
        /// Loads every *CANMain*.xml in the directory as a protocol meta and records the highest
        /// numeric version as the newest CAN protocol. When the directory has no files, or no
        /// CANMain xml among them, the built-in resource name is loaded with isDefaultOneUsed true.
        /// </summary>
        private void InitTemplateProtocol(string exeDir)
        {
            String[] fileAll = Directory.GetFiles(exeDir);
            Boolean isDefaultOneUsed = false;
            if (fileAll.Length == 0)
            {
                fileAll = new String[1] { "CXRes.CANMain.xml" };
                isDefaultOneUsed = true;
            }
            else if (fileAll.Length != 0)
            {
                var hasProtoSel = false;
				for (int i = 0; i < fileAll.Length; i++)
				{
					if(fileAll[i].Contains("CANMain") && fileAll[i].Contains(".xml"))
					hasProtoSel = true;
				}
                if (false == hasProtoSel)
                {
                    fileAll = new String[1] { "CXRes.CANMain.xml" };
                    isDefaultOneUsed = true;
                }
            }

			// Running maximum over numeric versions; for example files with versions "10" and "12"
			// leave 12.
			Int32 newestVersion = 0;
			
			foreach (string filename in fileAll)
            {
				if (!filename.Contains("CANMain") || !filename.Contains(".xml"))
					continue;


                ProtocolMeta protocolMeta = new ProtocolMeta();

                // isDefaultOneUsed tells the loader whether the name is a resource name or a file
                // path.
                CanProtHelper.Load(isDefaultOneUsed, filename, protocolMeta);

                ProtocolMetas.AddProtocolMeta(protocolMeta.Catagory, protocolMeta.Id, protocolMeta.Version, protocolMeta);	
				
				try
				{
				// A non-numeric version shows a message box but the meta stays registered; only
				// the newest-version tracking skips it.
				newestVersion = Convert.ToInt32(protocolMeta.Version) > newestVersion ? Convert.ToInt32(protocolMeta.Version) : newestVersion;
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message);
				}
            }

			// The newest meta is looked up by the ("CAN", "*", version) key and registered as the
			// newest CAN protocol, which GetNewestProtocolMeta later returns.
			ProtocolMetas.AddNewestProtocolMeta("CAN", ProtocolMetas.GetProtocolMeta( ProtUtil.GetKeyByProtTypeDevIdAndVersion("CAN", "*", newestVersion.ToString())  ));
        }

        /// <summary>
        /// Registers device metas from every non-CANMain xml on disk, then from each built-in
        /// default that no disk file replaced.
        /// </summary>
        private void InitDeviceMeta(string exeDir)
        {
            string[] files = System.IO.Directory.GetFiles(exeDir);

            // Built-in device description names. A disk file with the same name takes precedence
            // and is removed from this list.
            List<string> defaultFileNames = new List<string>();
            defaultFileNames.Add("CAN_0603_10.xml");
            defaultFileNames.Add("CAN_6030_10.xml");
            defaultFileNames.Add("CAN_6031_10.xml");
            defaultFileNames.Add("CAN_6032_10.xml");
            defaultFileNames.Add("CAN_6033_10.xml");
            defaultFileNames.Add("CAN_6034_10.xml");
            defaultFileNames.Add("CAN_6037_10.xml");
            defaultFileNames.Add("CAN_6038_10.xml");
            defaultFileNames.Add("CAN_6039_10.xml");
            defaultFileNames.Add("CAN_6062_10.xml");
            defaultFileNames.Add("CAN_6063_10.xml");
            defaultFileNames.Add("CAN_6064_10.xml");
            defaultFileNames.Add("CAN_6066_10.xml");
            defaultFileNames.Add("CAN_6067_10.xml");
            defaultFileNames.Add("CAN_6068_10.xml");
            defaultFileNames.Add("CAN_6069_10.xml");
            defaultFileNames.Add("CAN_606E_10.xml");
            defaultFileNames.Add("CAN_606A_10.xml");
            defaultFileNames.Add("CAN_6070_10.xml");
            defaultFileNames.Add("CAN_607A_10.xml");
            defaultFileNames.Add("CAN_607B_10.xml");
            defaultFileNames.Add("CAN_607D_10.xml");
            defaultFileNames.Add("CAN_6082_10.xml");
            defaultFileNames.Add("CAN_6083_10.xml");
            defaultFileNames.Add("CAN_6089_10.xml");
            defaultFileNames.Add("CAN_608A_10.xml");
            defaultFileNames.Add("CAN_608C_10.xml");
            defaultFileNames.Add("CAN_6090_10.xml");
            defaultFileNames.Add("CAN_6094_10.xml");
            defaultFileNames.Add("CAN_6095_10.xml");
            defaultFileNames.Add("CAN_6096_10.xml");
            defaultFileNames.Add("CAN_6097_10.xml");
            defaultFileNames.Add("CAN_609A_10.xml");
            defaultFileNames.Add("CAN_609B_10.xml");
            defaultFileNames.Add("CAN_609C_10.xml");
            defaultFileNames.Add("CAN_609F_10.xml");
            defaultFileNames.Add("CAN_HWP_10.xml");
            defaultFileNames.Add("CAN_IDU_10.xml");
            defaultFileNames.Add("CAN_WT_10.xml");

            foreach (String filename in files)
            {
                if (!filename.Contains("CANMain") && filename.Contains(".xml"))
                {
                    // Compares only the file name, so "...\\CAN_6030_10.xml" on disk removes the
                    // built-in "CAN_6030_10.xml".
                    defaultFileNames.Remove(filename.Split('\\').Last());

                    DeviceMeta devMeta = new DeviceMeta();
                    TextUIMeta textuiMeta = new TextUIMeta();
                    CanProtHelper.LoadDevMeta(false, filename, devMeta, textuiMeta);

                    foreach (var id in devMeta.Ids)
                    {
                        // Ids and versions that are null or empty are skipped, so a meta without
                        // DevVersion registers nothing.
                        if (id != null && id != string.Empty && id.Length != 0
                            && devMeta.DevVersion != null
                            && devMeta.DevVersion != string.Empty
                            && devMeta.DevVersion.Length != 0)
                        {
                            // Key format: id "6030" and DevVersion "10" give "CAN_6030_10".
                            string key = string.Format("CAN_{0}_{1}", id,devMeta.DevVersion );
                            DeviceMetas.AddDevMeta(key, devMeta);
                            try
                            {
                                // The id is parsed as hexadecimal; ids that fail to parse are
                                // silently left out of DevIdMgr but stay in DeviceMetas.
                                DevIdMgr.Add(Convert.ToInt32(id, 16), devMeta.TemplateProtocol.Catagory);
                            }
                            catch (Exception)
                            {
                            }

                            // A text UI meta is registered under the same key only for metas
                            // flagged as standalone UI.
                            if (devMeta.IsStandaloneUI)
                                TextUIMetas.AddTextUIInfo(key, textuiMeta);
                        }
                    }
                }
            }

            foreach (String filename in defaultFileNames)
            {
                if (!filename.Contains("CANMain") && filename.Contains(".xml"))
                {
                    DeviceMeta devMeta = new DeviceMeta();
                    TextUIMeta textuiMeta = new TextUIMeta();
                    // true marks a built-in resource name rather than a disk path.
                    CanProtHelper.LoadDevMeta(true, filename, devMeta, textuiMeta);

                    foreach (var id in devMeta.Ids)
                    {
                        if (id != null && id != string.Empty && id.Length != 0
                            && devMeta.DevVersion != null
                            && devMeta.DevVersion != string.Empty
                            && devMeta.DevVersion.Length != 0)
                        {
                            string key = string.Format("CAN_{0}_{1}", id, devMeta.DevVersion);
                            DeviceMetas.AddDevMeta(key, devMeta);
                            try
                            {
                                DevIdMgr.Add(Convert.ToInt32(id, 16), devMeta.TemplateProtocol.Catagory);
                            }
                            catch (Exception)
                            {
                            }

                            if (devMeta.IsStandaloneUI)
                                TextUIMetas.AddTextUIInfo(key, textuiMeta);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Caches the newly selected group. A null selection or the same group leaves _dispDevGroup
        /// unchanged.
        /// </summary>
        void DbgContext_CurrentDevGroupChanged(object sender, EventArgs e)
        {
            if (App.DbgContext.CurrentDeviceGroup == null)
                return;

            if ((IDeviceGroupCallback)_dispDevGroup == (IDeviceGroupCallback)App.DbgContext.CurrentDeviceGroup)
                return;

            _dispDevGroup = App.DbgContext.CurrentDeviceGroup;
        }

        /// <summary>
        /// Builds one snapshot of the chosen saving group and queues it for the database writer
        /// with the current time.
        /// </summary>
        private void SavingData()
        {
            // Held while copying because the timer thread reads the same Devices set that
            // receivers write.
            lock (_devices.SynObject)
            {
                List<Device> deviceSet = new List<Device>();
                    
				foreach (var ipDev in _devices.IpDevices)
				{
					
					if (App.DbgContext.DatabaseSavingDevGroupAddr == ipDev.Key)
					{
						foreach (var dev in ipDev.Value.DeviceSet)
						{
							// Inactive units are skipped, so active units listed after one in
							// the same group are still saved in that sample.
							if (!dev.Value.IsActive)
								continue;

							// Copies each device so that later updates do not change the queued
							// sample.
							Device temp = new Device(dev.Value);
							deviceSet.Add(temp);
						}
						
					}
				
				}
				// An empty snapshot, for example when the group is absent or all its units are
				// inactive, queues nothing.
				if(deviceSet.Count != 0)
				{
                    DevDataSaveHelper.QueueDevSet(new SavingDevs { DeviceSet = deviceSet, SampleTime = DateTime.Now });
				}
            }
        }

        /// <summary>
        /// Curve samples are taken only in Monitor mode; during Replay curves are fed elsewhere.
        /// </summary>
        private void CurveSampleTimer_Tick(object sender, EventArgs e)
        {
            if (App.DbgContext.IsMonitoring != MonitorStatus.Monitor)
            {
                return;
            }

            AddCurveSamples(DateTime.Now);
        }

        /// <summary>
        /// For each curve index shown on the curve page, reads the current group's value when the
        /// device exists and adds all found values as one timestamped batch.
        /// </summary>
        public void AddCurveSamples(DateTime samplingTime)
        {
            if (App.DbgContext.CurrentDeviceGroup != null)
            {
                int[] indexs = _curvePage.GetAllCurveIndexs();

                List<Tuple<int, double>> lst_curveSample = new List<Tuple<int, double>>();
                for (int i = 0; i < indexs.Length; i++)
                {
                    // Curve indexes carry the device address in bits 16–23; for example index
                    // 0x0305000C gives device 5.
                    int devAddr = (indexs[i] >> 16) & 0xFF;
                    Device dev = App.DbgContext.CurrentDeviceGroup.GetDevice(devAddr);
                    if (dev != null)
                    {
                        lst_curveSample.Add(new Tuple<int, double>(indexs[i], App.DbgContext.CurrentDeviceGroup.GetParamDValue(indexs[i])));
                    }
                }

                // A batch with no values is not passed to the pane.
                if (lst_curveSample.Count() != 0)
                {
                    _curvePage.CurvePane.AddSample(lst_curveSample, samplingTime);
                }
            }
        }

        /// <summary>
        /// Marks a device inactive once its last sample is older than six status intervals, and a
        /// group is active when any of its devices is. Disconnected content is shown only for
        /// devices in the current group.
        /// </summary>
        private void DevStaTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;

			Dictionary<Device, UIDeviceGroup> UpdatedDevices = new Dictionary<Device, UIDeviceGroup>();
            foreach (var pair in DevTreePaneInfo.DeviceTreeData)
            {
                bool active = false;
                foreach (var subDev in pair.Value.Devices)
                {
                    // Example: DevIdleTimeInterval 10 makes a device idle after more than 60 s
                    // without samples.
                    if ((int)(now - subDev.Value.DevInfo.SampleTime).TotalSeconds > AppConfig.DevIdleTimeInterval * 6)
                    {
                        subDev.Value.DevInfo.IsActive = false;
                        UpdatedDevices.Add(subDev.Value, pair.Value);
                    }
                    else
                    {
                        active = true;
                    }
                }

                // Because this is recomputed on every tick, a group with a fresh sample becomes
                // active again.
                pair.Value.IsActive = active;
            }

            foreach (var dev in UpdatedDevices)
            {
                // During Replay, stale timestamps come from recorded data, so the text page is not
                // switched to the disconnected view.
                if (App.DbgContext.IsMonitoring != MonitorStatus.Replay)
                {
                    if (dev.Value == App.DbgContext.CurrentDeviceGroup)
                        SetDisconnectedDevUIContent(dev.Key);
                }
            }
        }

        private void SetDisconnectedDevUIContent(Device dev)
        {
            this._textPage.SetDisconnectedDevUIContent(dev);
        }

        /// <summary>
        /// Connection page mode: the tree pane is hidden and collapsed, the mode becomes ConnectUI
        /// and the UI is locked with the whole settings menu disabled (null group name).
        /// </summary>
        protected void SetConnectionPageInfo()
        {
            DevTreePane.Visibility = System.Windows.Visibility.Hidden;
            DevTreePane.IsExpanded = false;
            App.DbgContext.IsMonitoring = MonitorStatus.ConnectUI;

            LockInternalEx(null, null, 0);
        }


        /// <summary>
        /// 设置使用者界面页面
        /// </summary>
        /// <param name="target">界面设置</param>
        public void SetCurrentUIPage(Object target)
        {
            if (this._isUILocked == true)
            {
                return;
            }


            //如果当前界面就是将要设置的界面，直接返回
            if (App.DbgContext.CurrentPage != target)
            {
                //首先设置界面
                if (contentFrame.Navigate(target))
                {
                    App.DbgContext.CurrentPage = target;
                    // Any page other than the connection page shows the device tree. The
                    // connection page itself goes through SetConnectionPageInfo and locks the UI.
                    if (target != _connectionPage)
                    {
                        DevTreePane.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                        SetConnectionPageInfo();
                }
            }
        }


        /// <summary>
        /// 设置使用者界面页面，包含解锁操作，并且不会从另一线程调用
        /// </summary>
        /// <param name="target"></param>
        protected delegate void SetCurrUIPageDelegate(Object target);
        /// <summary>
        /// Unlike SetCurrentUIPage this skips the lock check, and it unlocks when leaving the
        /// connection page. It is the path taken when detection moves to the text page.
        /// </summary>
        protected void SetCurrentUIPageInternal(Object target)
        {
            if (contentFrame.Navigate(target))
            {
                // The old page is checked before CurrentPage is overwritten, because only the
                // transition away from the connection page unlocks.
                if (App.DbgContext.CurrentPage == _connectionPage
                    && target != _connectionPage)
                {
                    UnLockInternalEx();
                }

                App.DbgContext.CurrentPage = target;

                if (target != _connectionPage)
                {
                    DevTreePane.Visibility = System.Windows.Visibility.Visible;
                    
                }
                else
                    SetConnectionPageInfo();
            }
        }

        /// <summary>
        /// 设置连接界面页面
        /// </summary>
        public void SetConnectionPage()
        {
            // Navigates to the connection page without the lock check or the same-page check, then
            // sets ConnectUI mode and locks.
            if (contentFrame.Navigate(this._connectionPage))
            {
                App.DbgContext.CurrentPage = this._connectionPage;
                SetConnectionPageInfo();
            }
        }


        /// <summary>
        /// Dispatcher.Invoke runs the switch synchronously on the UI thread. The same-page check
        /// here avoids a needless dispatch.
        /// </summary>
        protected void SetCurrUIPageFromNonUIThread(Object target)
        {
            if (App.DbgContext.CurrentPage != target)
            {
                this.Dispatcher.Invoke(
                new SetCurrUIPageDelegate(this.SetCurrentUIPageInternal), target);
            }
        }

        /// <summary>
        /// New devices are added to the text and curve pages only; the debug page and summary pane
        /// are not told here.
        /// </summary>
        public void AddDev(Device dev)
        {
            _textPage.AddDev(dev);
            _curvePage.AddDev(dev);
        }

        public void RemoveDev(Device dev)
        {
            _textPage.RemoveDev(dev);
            _curvePage.RemoveDev(dev);
        }

        #region 实现接口方法

        /// <summary>
        /// Maps a value index ((devAddr &lt;&lt; 16) + beginIndex) to the active command that needs
        /// it. There is one map per command family, each filled by its SetActive*Cmd method.
        /// </summary>
        private Dictionary<int, DeCommandBase> _devCmdDataUpdateTarget = new Dictionary<int, DeCommandBase>();
        private Dictionary<int, DeCommandBase> _devWTCmdDataUpdateTarget = new Dictionary<int, DeCommandBase>();
        private Dictionary<int, DeCommandBase> _devHWPCmdDataUpdateTarget = new Dictionary<int, DeCommandBase>();
        private Dictionary<int, DeCommandBase> _devNewFANCmdDataUpdateTarget = new Dictionary<int, DeCommandBase>();

        /// <summary>
        /// devAddr carries the group in bits 8 and above and the device in the low byte. For
        /// example 0x0305 is group 3, device 5, and beginIndex 12 gives index 0x0305000C.
        /// </summary>
        public void UpdateDevValuesWithName<T>(string dispName, int devAddr, ushort beginIndex, T val, DateTime sampleTime) where T : IConvertible
        {
            // Only the displayed group updates the pages, which receive the low byte as the device
            // address.
            if (DevTreePaneInfo.IsCurrentGroup(devAddr >> 8))
            {
                _textPage.UpdateDevValues<T>(dispName, devAddr & 0xFF, beginIndex, val, sampleTime);
                _debugPage.UpdateDevValues<T>(devAddr & 0xFF, beginIndex, val, sampleTime);
                _devSummaryPane.UpdateDevValues<T>(devAddr & 0xFF, beginIndex, val, sampleTime);
            }
		
			// Command targets are reached whatever group is displayed, keyed by the full address
			// and index.
			int index = (devAddr << 16) + beginIndex;
            if (_devCmdDataUpdateTarget.ContainsKey(index))
            {
                _devCmdDataUpdateTarget[index].UpdateValue<T>(devAddr, beginIndex, val);
            }
            if (_devWTCmdDataUpdateTarget.ContainsKey(index))
            {
                _devWTCmdDataUpdateTarget[index].UpdateValue<T>(devAddr, beginIndex, val);
            }
            if (_devHWPCmdDataUpdateTarget.ContainsKey(index))
            {
                _devHWPCmdDataUpdateTarget[index].UpdateValue<T>(devAddr, beginIndex, val);
            }
            if (_devNewFANCmdDataUpdateTarget.ContainsKey(index))
            {
                _devNewFANCmdDataUpdateTarget[index].UpdateValue<T>(devAddr, beginIndex, val);
            }
        }

        public void UpdateTimeTxtBlockContent(String strInfo)
        {
            this.timeInfoTxtBlock.Text = strInfo;
        }

        /// <summary>
        /// Refreshes the time text on the UI thread, except during Replay, where the playback
        /// position text shows time instead.
        /// </summary>
        public void UpdateTimeTxtBlockContent(DateTime sampleTime)
        {
            if (App.DbgContext.IsMonitoring != MonitorStatus.Replay)
            {
                this.Dispatcher.Invoke(
                    new UpdateTimeTxtBlockContDelegate(
                        this.UpdateTimeTxtBlockContInternal), sampleTime);
            }
        }

        protected delegate void UpdateTimeTxtBlockContDelegate(DateTime sampleTime);

        /// <summary>
        /// Picks the first receiver for the port. With auto detection it is the detecting
        /// dispatcher; otherwise the protocol is built directly from AppConfig.CurrentProtocol.
        /// </summary>
        public void LoadNullProtocol()
        {
            IProtocol nullProtocol = null;
            if (AppConfig.HasAutoProtocolDetected)
            {
                nullProtocol = this.InitNullProtocol();
            }
            else
            {
                String protType = AppConfig.CurrentProtocol.ToShortString();
                String ifImplClassName = AppConfig.GetIProtocolImplClassName(protType);
                nullProtocol =
                    SingletonObjFactory.CommObjMgr.GetInstanceByIFAndImpl("InterfaceLib.IProtocol",
                        ifImplClassName, protType) as IProtocol;
            }

            this._communicationMgr.SetNextReceiver(nullProtocol);
        }

        /// <summary>
        /// 启动协议自动识别功能
        /// </summary>
        private IProtocol InitNullProtocol()
        {
            // Builds the detecting dispatcher, clears its state and subscribes to the protocol-id
            // event, then stores it as the "TestTool" receiver.
            String ifImplClassName = AppConfig.GetIProtocolImplClassName("NullProtocol");
            try
            {
                //通过IcomponentMgr获取协议处理器，进行初始化
                ProtDispatcherEx dispatcher =
                    SingletonObjFactory.CommObjMgr.GetInstanceByIFAndImpl("InterfaceLib.IProtocol",
                    ifImplClassName, "ProtDispatcherEx") as ProtDispatcherEx;
                dispatcher.ResetDispInfo();
                dispatcher.ExProtocolIdGet +=
                    new CompDispInfo.ProtocolIdGetEventHandler(Dispatcher_ExProtocolIdGet);

                IProtocol nullProtocol = dispatcher;
                App.DbgContext.Receivers["TestTool"] = nullProtocol;

                return nullProtocol;
            }
            catch (Exception e)
            {
                // Returning null leaves the communication manager with a null receiver.
                Trace.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs once the dispatcher identifies the protocol. It saves the port, switches to
        /// Monitor, builds and wires the protocol, replaces the dispatcher as receiver and moves to
        /// the text page.
        /// </summary>
        void Dispatcher_ExProtocolIdGet(object sender, ProtocolIDGetEventArgs e)
        {
            #region 保存上一次打开的串口号

            // The port number is saved so that the next session preselects it.
            AppConfigHelper.Save(
                new Dictionary<string, string>() 
                {
                {"selComPortNO", AppConfig.CommunicationSettings.SelComPortNO}
                }) ;
            #endregion

            App.DbgContext.SetDeviceCurveDataHelperConnectionString(App.DbgContext.ConnectionString);

            // Monitor mode must be set before the page switch below, because UnLockInternalEx does
            // nothing in ConnectUI mode.
            App.DbgContext.IsMonitoring = MonitorStatus.Monitor;

            String protType = e.ProtTypeName;
            String protocolId = e.ProtocolID;

            // The detected id and type are written into AppConfig.CurrentProtocol, and
            // ToShortString below builds the factory key from them.
            AppConfig.CurrentProtocol.Id = protocolId;
            AppConfig.CurrentProtocol.Type = protType;

            String protTypeId = AppConfig.CurrentProtocol.ToShortString();
            String ifImplClassName = AppConfig.GetIProtocolImplClassName(protTypeId);

            IProtocol protocol =
                SingletonObjFactory.CommObjMgr.GetInstanceByIFAndImpl("InterfaceLib.IProtocol",
                ifImplClassName, protTypeId) as IProtocol;

            // A protocol the factory cannot build leaves the dispatcher as receiver, but the page
            // still switches.
            if (protocol != null)
            {
                protocol.SetIDevices(_devices);
                protocol.SetIDevDataUpdated(_iDevDataUpdateHelper);
                protocol.SetIBinaryDataRecord(_savingDataHelper);

                // The same local is passed by ref to both initialisers, so a value set by the
                // first is seen by the second. _dispDevGroup itself is not updated through it.
                IDeviceGroupCallback dummyCallback = _dispDevGroup;
                protocol.InitializeUICmds(this, ref dummyCallback);

                //预留初始化调试页面
                protocol.InitializeDebugPageContentEx(this, ref dummyCallback);

                App.DbgContext.Receivers["TestTool"] = protocol;


                // Unsubscribing with a fresh delegate works because delegates compare by target
                // and method, and it stops further detection events.
                ProtDispatcherEx dispatcher =
                    _communicationMgr.GetNextReceiver() as ProtDispatcherEx;
                if (dispatcher != null)
                {
                    dispatcher.ExProtocolIdGet -=
                        new CompDispInfo.ProtocolIdGetEventHandler(Dispatcher_ExProtocolIdGet);
                }

                this._communicationMgr.SetNextReceiver(protocol);
            }

            SetCurrUIPageFromNonUIThread(this._textPage);
        }

        /// <summary>
        /// The communication stopped event re-enables the Stop button when it was disabled.
        /// </summary>
        private void CommunicationMgr_CommunicationStopped(object sender, EventArgs e)
        {
            if (StopBtn.IsEnabled == false)
                StopBtn.IsEnabled = true;
        }

        /// <summary>
        /// 设置当前uil界面
        /// </summary>
        private void CurveUIBtn_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentUIPage(_curvePage);
        }

        /// <summary>
        /// 设置当前uil界面
        /// </summary>
        private void TextUIBtn_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentUIPage(_textPage);
        }

        /// <summary>
        /// 设置当前uil界面
        /// </summary>
        private void DebugUIBtn_Click(object sender, RoutedEventArgs e)
        {
            // The debug page content flag is set only for these two device ids before switching.
            if (DeviceInfo._DevId == 24725 || DeviceInfo._DevId == 24726)
            {
                DebugPageContents._iscold = true;
            }
            SetCurrentUIPage(_debugPage);
        }

        /// <summary>
        /// Handles tree selection. A group node resets the summary, and a device node selects its
        /// group, sends four query frames and shows its summary. Errors are logged, not thrown.
        /// </summary>
        private void DevTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // While devices are being added, selection changes are ignored except to fill an
                // empty summary from the current group.
                if (App.DbgContext.IsAddingDev == true)
                {
                    if (this._devSummaryListData == null || _devSummaryListData.Count == 0)
                    {
                        if (App.DbgContext.CurrentDeviceGroup != null)
                        {
                            UpdateDevSummary(App.DbgContext.CurrentDeviceGroup);
                            DevSummaryPane.ItemsSource = this._devSummaryListData;
                        }
                    }

                    return;
                }

                if (e.NewValue == null)
                {
                    return;
                }

                // Tree items are KeyValuePairs, so the exact generic type tells a group node from
                // a device node.
                if (e.NewValue.GetType() == typeof(KeyValuePair<Int32, UIDeviceGroup>))
                {
                    var items = (KeyValuePair<Int32, UIDeviceGroup>)e.NewValue;

                    App.DbgContext.CurrentDeviceGroup = items.Value;
                    App.DbgContext.CurrentDeviceGroupKey = items.Key;

                    UpdateDevSummary(items.Value);
                }
                else if (e.NewValue.GetType() == typeof(KeyValuePair<Int32, Device>))
                {
                    var items = (KeyValuePair<Int32, Device>)e.NewValue;

                    App.DbgContext.CurrentDeviceGroupKey = items.Value.DevInfo.GroupNO;
                    // The group is looked up by the device's GroupNO; a number missing from the
                    // tree throws and is logged by the outer catch.
                    App.DbgContext.CurrentDeviceGroup =
                        DevTreePaneInfo.DeviceTreeData[App.DbgContext.CurrentDeviceGroupKey];
					
                    byte groupId = (byte)items.Value.DevInfo.GroupNO;
                    byte addr = items.Value.DevInfo.IpAddress;
                    try
                    {
                        // Four frames are sent to the selected device, each through this window's
                        // SendCmd. A send failure is logged and the summary still updates.
                        CANLib.CANDeF6CmdProcessor.CreateByteFrame(this, groupId, addr, 0x12, 0x07, 0x00);
                        CANLib.CANDeF6CmdProcessor.CreateByteFrame(this, groupId, addr, 0x12, 0x06, 0x07);

                        CANLib.CANDeF6CmdProcessor.CreateByteFrame(this, groupId, addr, 0x12, 0x07, 0x0D);
                        CANLib.CANDeF6CmdProcessor.CreateByteFrame(this, groupId, addr, 0x12, 0x06, 0x14);
					

                    }
                    catch (Exception error)
                    {
                        AppDebugInfoHelper.WriteLine("QueryBarcode:" + error.Message);
					}

                    UpdateDevSummary(items.Value);
                }


                // Rebinding is needed because UpdateDevSummary may replace the dictionary
                // instance.
                DevSummaryPane.ItemsSource = this._devSummaryListData;
            }
            catch (Exception error)
            {
                AppDebugInfoHelper.WriteLine("DevTree_SelectedItemChanged:" + error.Message);
            }
        }
		
        /// <summary>
        /// Group selection clears the old rows and then installs a new empty dictionary and an
        /// empty pane layout. A null group only clears.
        /// </summary>
        private void UpdateDevSummary(InterfaceLib.UIDeviceGroup devGroup)
        {
            if (null != this._devSummaryListData)
            {
                _devSummaryListData.Clear();
            }

            if (devGroup == null)
                return;

            try
            {
                this._devSummaryListData = new Dictionary<int, DevSummaryListItem>();
                this._devSummaryPane.UpdatePane(null);
            }
            catch (Exception e)
            {
                AppDebugInfoHelper.WriteLine("UpdateDevSummary(UIDeviceGroup devGroup):" + e.Message);
            }
        }

        /// <summary>
        /// Shows the summary for one device using the text UI meta of its group. It returns early
        /// when the same device of the same group is already displayed.
        /// </summary>
        private void UpdateDevSummary(InterfaceLib.Device dev)
        {
            if (dev == null)
                return;

            if (null != this._devSummaryListData)
            {
                _devSummaryListData.Clear();
            }

            if (App.DbgContext.CurrentDeviceGroup == null)
                return;

            if ((IDeviceGroupCallback)_dispDevGroup == (IDeviceGroupCallback)App.DbgContext.CurrentDeviceGroup)
            {
                if (_devSummaryPane.DispDevice == (Device)dev)
                {
                    return;
                }
            }

            try
            {
                _dispDevGroup = App.DbgContext.CurrentDeviceGroup;

                // The meta key comes from the group address. An empty key leaves the summary
                // cleared.
                String devProtMetaKey
                    = App.DbgContext.GetDevUIMetaKey(_dispDevGroup.Addr);

                if (devProtMetaKey == null || devProtMetaKey == string.Empty)
                    return;

                // The pane layout comes from the meta's summary info, and the pane then builds the
                // rows that become _devSummaryListData.
                TextUIMeta textUIMeta = TextUIMetas.GetTextUIInfo(devProtMetaKey);
                if (textUIMeta != null)
                {
                    this._devSummaryPane.UpdatePane(textUIMeta.DevSummaryPaneInfo);
                    this._devSummaryPane.AddDev(dev);
                    this._devSummaryListData = _devSummaryPane.GetDevDispSummary();
                }
                else
                {
                    AppDebugInfoHelper.WriteLine("UpdateDevSummary:NULL");
                }
            }
            catch (Exception e)
            {
                AppDebugInfoHelper.WriteLine("UpdateDevSummary:" + e.Message);
            }
        }

        private void UpdateUnitSITxtBlock()
        {
            if (null != this._textPage)
            {
                _textPage.UpdateUnitSITxtBlock();
            }
        }

        public void SetDevTreeSelectedItem(int devGroupAddr)
        {
            if (devGroupAddr == -1)
                return;

            DevTree.FindName(devGroupAddr.ToString());

            var treeItem = DevTree.ItemsSource as SortedNotifyDictionary<Int32, UIDeviceGroup>;
            var dispItem = treeItem.First(
                (item) =>
                 {
                     return (item.Key == 127);
                 }
                ).Value;
        }

        /// <summary>
        /// BeginInvoke queues the menu build on the UI thread and returns at once, so callers on
        /// other threads are not blocked.
        /// </summary>
        private void AddSettingSubMenu(DeCommands cmds)
        {
            Application.Current.Dispatcher.BeginInvoke(new AddSettingSubMenuDelegate(AddSettingSubMenuInternal), cmds);
        }

        /// <summary>
        /// Menu order: TopCommands as plain items, then one split item named cmds.Name holding
        /// SubCommands, then Top1Commands. Each item routes DeCommandBase.Click through its
        /// command's own binding and takes this window as owner.
        /// </summary>
        protected void AddSettingSubMenuInternal(DeCommands cmds)
        {     
            foreach (var item in cmds.TopCommands)
            {
                RibbonMenuItem cmdMenuItem = new RibbonMenuItem();
                cmdMenuItem.Header = AppResourcesDic.TryFindResource(item.Key);
                cmdMenuItem.Tag = item.Key;
                cmdMenuItem.Command = DeCommandBase.Click;
                cmdMenuItem.CommandBindings.Add(item.Value.CmdBinding);
                cmdMenuItem.ContextMenu = null;
                item.Value.Owner = this;

                this.SettingMenu.Items.Add(cmdMenuItem);
            }

            // The split item's Tag equals cmds.Name; LockInternalEx matches excludingMenuGroupName
            // against this Tag.
            string subCmdKey = cmds.Name;
            RibbonSplitMenuItem subMenu = new RibbonSplitMenuItem();

            foreach (var item in cmds.SubCommands)
            {
                RibbonMenuItem cmdMenuItem = new RibbonMenuItem();
                cmdMenuItem.Header = AppResourcesDic.TryFindResource(item.Key);
                cmdMenuItem.Tag = item.Key;
                cmdMenuItem.Command = DeCommandBase.Click;
                cmdMenuItem.CommandBindings.Add(item.Value.CmdBinding);
                cmdMenuItem.ContextMenu = null;
                item.Value.Owner = this;

                subMenu.Items.Add(cmdMenuItem);
            }

            subMenu.Header = subCmdKey;
            subMenu.Tag = subCmdKey;
            subMenu.ContextMenu = null;
            this.SettingMenu.Items.Add(subMenu);

            foreach (var item in cmds.Top1Commands)
            {
                RibbonMenuItem cmdMenuItem = new RibbonMenuItem();
                cmdMenuItem.Header = AppResourcesDic.TryFindResource(item.Key);
                cmdMenuItem.Tag = item.Key;
                cmdMenuItem.Command = DeCommandBase.Click;
                cmdMenuItem.CommandBindings.Add(item.Value.CmdBinding);
                cmdMenuItem.ContextMenu = null;
                item.Value.Owner = this;

                this.SettingMenu.Items.Add(cmdMenuItem);
            }
        }

        /// <summary>
        /// The argument is ignored: every settings item is removed.
        /// </summary>
        protected void RemoveSettingsSubMenu(String commandGroupId)
        {
            SettingMenu.Items.Clear();
        }

        /// <summary>
        /// Command sets with no sub-commands are not added to the menu at all, even when they have
        /// top commands.
        /// </summary>
        public void RegisterCmd(DeCommands commands)
        {
            if (commands.SubCommands.Count == 0)
                return;

            AddSettingSubMenu(commands);
        }

        /// <summary>
        /// Replaces the previous target map; null only clears it. Afterwards only the parameter
        /// indexes this command declares reach its UpdateValue.
        /// </summary>
        public void SetActiveCmd(DeCommandBase cmd)
        {
            this._devCmdDataUpdateTarget.Clear();

            if (cmd != null)
            {
                //传感器值
                foreach (var reg in cmd.ParamIndexsNeed)
                {
                    this._devCmdDataUpdateTarget.Add(reg, cmd);
                }
            }
        }

        /// <summary>
        /// Same scheme as SetActiveCmd, for the WT command family map.
        /// </summary>
        public void SetActiveWTCmd(DeCommandBase cmd)
        {
            this._devWTCmdDataUpdateTarget.Clear();

            if (cmd != null)
            {
                //传感器值
                foreach (var reg in cmd.ParamIndexsNeed)
                {
                    this._devWTCmdDataUpdateTarget.Add(reg, cmd);
                }
            }
        }

        /// <summary>
        /// Same scheme as SetActiveCmd, for the HWP command family map.
        /// </summary>
        public void SetActiveHWPCmd(DeCommandBase cmd)
        {
            this._devHWPCmdDataUpdateTarget.Clear();

            if (cmd != null)
            {
                //传感器值
                foreach (var reg in cmd.ParamIndexsNeed)
                {
                    this._devHWPCmdDataUpdateTarget.Add(reg, cmd);
                }
            }
        }

        /// <summary>
        /// Same scheme as SetActiveCmd, for the NewFAN command family map.
        /// </summary>
        public void SetActiveNewFANCmd(DeCommandBase cmd)
        {
            this._devNewFANCmdDataUpdateTarget.Clear();

            if (cmd != null)
            {
                //传感器值
                foreach (var reg in cmd.ParamIndexsNeed)
                {
                    this._devNewFANCmdDataUpdateTarget.Add(reg, cmd);
                }
            }
        }

        /// <summary>
        /// The first content registered for a key wins; later registrations and null content are
        /// ignored.
        /// </summary>
        public void RegisterDebugPageContent(string key, UserControl content)
        {
            if (content != null)
            {
                if (DebugPageContents.ContainsKey(key) == false)
                {
                    DebugPageContents.AddPageContent(key, content);
                }
            }
        }

        public bool HasUIConverted()
        {
            return AppConfig.ConvertingInfo.HasUIConverted();
        }

        /// <summary>
        /// Marshals synchronously to the UI thread and does nothing when no Application exists.
        /// </summary>
        public void SendCmd(int groupAddr, int devAddr, byte[] data)
        {
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new SendCmdDelegate(this.SendCmdInternal), groupAddr, devAddr, data);
            }
        }

        private delegate void SendCmdDelegate(int groupAddr, int devAddr, byte[] data);

        /// <summary>
        /// The data bytes are handed to the main window's CommMgr.Send.
        /// </summary>
        private void SendCmdInternal(int groupAddr, int devAddr, byte[] data)
        {
            if (System.Windows.Application.Current.MainWindow != null)
            {
                ((System.Windows.Application.Current.MainWindow as MWindow)).CommMgr.Send(data);
            }
        }         

        protected delegate void RegisterDebugPageContentExDelegate<T>(string key, UIPartCreator<T> content)
            where T : new();


        /// <summary>
        /// The content is created on the UI thread, as UI controls require, by invoking the
        /// internal method synchronously.
        /// </summary>
        public void RegisterDebugPageContentEx<T>(string key, UIPartCreator<T> content)
            where T : new()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                new RegisterDebugPageContentExDelegate<T>(this.RegisterDebugPageContentExInternal<T>),
                System.Windows.Threading.DispatcherPriority.Normal, key, content);
        }

        /// <summary>
        /// Creates the control from the creator and registers it under the key unless that key is
        /// already present or creation returned null.
        /// </summary>
        protected void RegisterDebugPageContentExInternal<T>(string key, UIPartCreator<T> content)
            where T : new()
        {
            UserControl gContent = content.CreateInstance();
            if (gContent != null)
            {
                if (DebugPageContents.ContainsKey(key) == false)
                {
                    DebugPageContents.AddPageContent(key, gContent);
                }
            }
        }

        public IDeviceGroupCallback GetDeviceGroupCallback()
        {
            return _dispDevGroup;
        }

        public SortedNotifyDictionary<Int32, UIDeviceGroup> GetDevicesTreeData()
        {
            return DevTreePaneInfo.DeviceTreeData;
        }

        public ProtocolMeta GetNewestProtocolMeta(String protType)
        {
            return ProtocolMetas.GetNewestProtocolMeta(protType);
        }

        #endregion


        #region ILockUI Members

        private delegate void LockDelegate(string excludingMenuGroupName, List<string> listCount, int num);
        /// <summary>
        /// Hides the three pages, disables the settings menu (fully, or all but one group) and
        /// disables the page buttons. A second call while locked returns at once.
        /// </summary>
        private void LockInternalEx(string excludingMenuGroupName, List<string> listCount, int num)
        {
            if (_isUILocked == true)
                return;

            if (null != this._textPage)
            {
                _textPage.Visibility = System.Windows.Visibility.Hidden;
            }
            if (null != this._curvePage)
            {
                _curvePage.Visibility = System.Windows.Visibility.Hidden;
            }
            if (null != this._debugPage)
            {
                _debugPage.Visibility = System.Windows.Visibility.Hidden;
            }
            
            // A null group name disables the whole settings menu.
            if (excludingMenuGroupName == null)
            {
                SettingMenu.IsEnabled = false;
            }
            else
            {
                for (int i = 0; i < SettingMenu.Items.Count; i++)
                {
                    RibbonSplitMenuItem
                        muItem = SettingMenu.Items[i] as RibbonSplitMenuItem;

                    // Otherwise only the split item whose Tag matches stays enabled, and every
                    // other split item is disabled.
                    if (muItem != null && (String)(muItem.Tag) == excludingMenuGroupName)
                    {
                        for (int j = 0; j < muItem.Items.Count; j++)
                        {
                            RibbonMenuItem
                                subMuItem = muItem.Items[j] as RibbonMenuItem;

                            // listCount must be non-null when a group name is given. Inside the
                            // kept group, items whose Tag is listed are made visible and the rest
                            // are disabled.
                            if (subMuItem != null
                                && listCount.Contains(subMuItem.Tag as String))
                            {
                                subMuItem.Visibility
                                    = System.Windows.Visibility.Visible;
                            }
                            else if (subMuItem != null)
                            {
                                subMuItem.IsEnabled = false;
                            }
                        }
                    }
                    else if (muItem != null)
                    {
                        muItem.IsEnabled = false;
                    }
                }   
            }

            //禁止相关切换按钮
            TextUIBtn.IsEnabled = false;
            CurveUIBtn.IsEnabled = false;
            DebugUIBtn.IsEnabled = false;

            // The flag is set last, so the early return above only blocks repeat calls after a
            // complete lock.
            _isUILocked = true;
        }

        /// <summary>
        /// Saves the current page after locking, so UnLockInternal can return to it.
        /// </summary>
        private void LockInternal(string excludingMenuGroupName, List<string> listCount, int num)
        {
            LockInternalEx(excludingMenuGroupName, listCount, num);
            this._preLockedPage = App.DbgContext.CurrentPage;
        }

        /// <summary>
        /// Reverses LockInternalEx. The UI stays locked while in ConnectUI mode, and during Replay
        /// the settings menu and debug button stay disabled.
        /// </summary>
        private void UnLockInternalEx()
        {
            if (_isUILocked == false || App.DbgContext.IsMonitoring == MonitorStatus.ConnectUI)
                return;

            if (null != this._textPage)
            {
                _textPage.Visibility = System.Windows.Visibility.Visible;
            }
            if (null != this._curvePage)
            {
                _curvePage.Visibility = System.Windows.Visibility.Visible;
            }
            if (null != this._debugPage)
            {
                _debugPage.Visibility = System.Windows.Visibility.Visible;
            }
            

            //如果设置菜单没有打开则还原为打开
            if (SettingMenu.IsEnabled == false && App.DbgContext.IsMonitoring != MonitorStatus.Replay)
            {
                // Replay keeps the settings menu disabled, so protocol commands are not run
                // against recorded data.
                this.SettingMenu.IsEnabled = true;
            }

            //调试界面没有打开则还原为打开
            if (DebugUIBtn.IsEnabled == false && App.DbgContext.IsMonitoring != MonitorStatus.Replay)
            {
                DebugUIBtn.IsEnabled = true;
            }

            // Every split item and its sub-items are re-enabled, undoing the per-group disabling
            // in LockInternalEx.
            for (int i = 0; i < SettingMenu.Items.Count; i++)
            {
                RibbonSplitMenuItem
                    muItem = SettingMenu.Items[i] as RibbonSplitMenuItem;

                if (muItem != null && muItem.IsEnabled == true)
                {
                    for (int j = 0; j < muItem.Items.Count; j++)
                    {
                        RibbonMenuItem
                            subMuItem = muItem.Items[j] as RibbonMenuItem;

                        if (subMuItem != null)
                        {
                            subMuItem.IsEnabled = true;
                        }
                    }
                }
                else if (muItem != null && muItem.IsEnabled == false)
                {
                    muItem.IsEnabled = true;
                }
            }
            
            TextUIBtn.IsEnabled = true;
            CurveUIBtn.IsEnabled = true;

            _isUILocked = false;
        }

        /// <summary>
        /// Unlocks first, because SetCurrentUIPage ignores requests while locked.
        /// </summary>
        private void UnLockInternal()
        {
            UnLockInternalEx();

            if (this._preLockedPage != null)
            {
                SetCurrentUIPage(this._preLockedPage);
            }
        }

        private delegate void UnLockDelegate();

        /// <summary>
        /// Both Lock and UnLock run synchronously on the UI dispatcher, so callers on any thread
        /// may use them.
        /// </summary>
        public void Lock(string excludingMenuGroupName, List<string> listCount, int num)
        {
            Application.Current.Dispatcher.Invoke(new LockDelegate(LockInternal), System.Windows.Threading.DispatcherPriority.Normal,
            excludingMenuGroupName, listCount, num);
        }

        public void UnLock()
        {
            Application.Current.Dispatcher.Invoke(new UnLockDelegate(UnLockInternal), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// True when the product is not registered; the constructor then hides the curve button.
        /// </summary>
        public Boolean IsMaskTopSecretPart()
        {
            return !App.DbgContext.IsRegistered;
        }

        /// <summary>
        /// True only for two specific device ids.
        /// </summary>
        public bool IsGMV6()
        {
            if (DeviceInfo._DevId == 24707 ||
                DeviceInfo._DevId == 24720)
            {
                return true;
            }
            return false;
        }

        public int StyleIDNum()
        {
            return AppConfig.MachineStyleId;
        }

        #endregion

        #region IDeCommandCallback Members

        /// <summary>
        /// Maps the configured language to a small number, for example RusId to 2 and ChtId to 9.
        /// Any unlisted language gives 0.
        /// </summary>
        public int LanguageIDNum()
        {
            int id = 0 ;
            if (AppConfig.LanguageId==LocaleInfo.ChsId )
            {
                id = 1 ;
            }
            else if (AppConfig.LanguageId == LocaleInfo.RusId)
            {
                id = 2 ;
            }
            else if (AppConfig.LanguageId == LocaleInfo.SpaId)
            {
                id = 3 ;
            }
            else if (AppConfig.LanguageId == LocaleInfo.TurId)
            {
                id = 4 ;
            }
            else if (AppConfig.LanguageId == LocaleInfo.GerId)
            {
                id = 5 ;
            }
            else if (AppConfig.LanguageId == LocaleInfo.ItaId)
            {
                id = 6 ;
            }
            else if (AppConfig.LanguageId == LocaleInfo.FreId)
            {
                id = 7 ;
            }
            else if (AppConfig.LanguageId == LocaleInfo.PorId)
            {
                id = 8 ;
            }
            else if (AppConfig.LanguageId == LocaleInfo.ChtId)
            {
                id = 9 ;
            }
            else
            {
                id = 0 ;
            }
            return id ;
        }

        /// <summary>
        /// Looks the device up in the shared Devices set.
        /// </summary>
        public Device GetDeviceByIp(ushort nodeIndex, ushort internalIndex)
        {
            if (this._devices != null)
            {
                return this._devices.GetDeviceByIp(nodeIndex, internalIndex);
            }

            return null;
        }

        public string FindResource(string key)
        {
            return AppResourcesDic.TryFindResource(key);
        }

        /// <summary>
        /// Modal info dialog owned by this window; the caller waits until it closes.
        /// </summary>
        public void DispInfoDlg(string caption, string info)
        {
            InfoWindow warningWin = new InfoWindow(caption, info, true, false);
            warningWin.Owner = this;
            warningWin.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            warningWin.ShowInTaskbar = false;
            warningWin.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Compares only the seconds component of the difference. For example, 1.5 s later gives 1
        /// and updates the time, while 0.4 s later gives 0 and is skipped.
        /// </summary>
        public void UpdateCurrentSampleTime(DateTime currSampleTime)
        {
            if ((currSampleTime - App.DbgContext.CurrentSampleTime).Seconds != 0)
            {
                App.DbgContext.CurrentSampleTime = currSampleTime;
                UpdateTimeTxtBlockContent(currSampleTime);
            }
        }

        /// <summary>
        /// The sample time is shown as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        protected void UpdateTimeTxtBlockContInternal(DateTime sampleTime)
        {
            timeInfoTxtBlock.Text = sampleTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public void SetSerialBus()
        {
            _communicationMgr.SetSerialBus();
        }

		#region Event handlers

        /// <summary>
        /// On OK the selected combo value minus one becomes the saving group address; for example 3
        /// selects group 2.
        /// </summary>
        private void DatabaseSavingSetting_Click(object sender, RoutedEventArgs e)
        {
            DatabaseSaveSettingsWindow win = new DatabaseSaveSettingsWindow();
            win.Owner = this;
            win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            win.ShowInTaskbar = false;

            if (win.ShowDialog() == true)
            {
                if (win.devGroupComboBox.SelectedValue != null)
                {
                    // When the first tree group has key 127, the choice is ignored, matching the
                    // automatic pick in SavingTimer_Elapsed.
                    if (DevTreePaneInfo.DeviceTreeData.First().Key!= 127)
                    {
                        App.DbgContext.DatabaseSavingDevGroupAddr
                            = (Int32)win.devGroupComboBox.SelectedValue - 1;
                    }
                }

            }
        }

        /// <summary>
        /// Applies the dialog's recording flags, then changes the pressure/temperature conversion
        /// and refrigerant only when they differ, refreshing the unit text each time.
        /// </summary>
        private void Others_Click(object sender, RoutedEventArgs e)
        {
            
			OtherSettingDlg win = new OtherSettingDlg(SavingDataHelper.IsRecordUnFramedData, SavingDataHelper.IsRecordFramedData);
			
			win.Owner = this;
			win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			win.ShowInTaskbar = false;

			if (win.ShowDialog() == true)
			{
				SavingDataHelper.IsRecordUnFramedData = win.IsRecordUnFramedBinaryData.Value;
				SavingDataHelper.IsRecordFramedData = win.IsRecordFramedBinaryData.Value;
				
			        bool isAllPresTempADConverted = AppConfig.ConvertingInfo.HasPresTempADConverted();
			        if (isAllPresTempADConverted != win.presCheckBox.IsChecked.Value)
			        {
			            AppConfig.ConvertingInfo.SetPresTempADConverted(win.presCheckBox.IsChecked.Value);
			            UpdateUnitSITxtBlock();
			        }

			        // An unchecked R22 box means R410A. The enum's int value is saved under
			        // "selectedRef".
			        RefrigerantType refrigerantType = win.R22CheckBox.IsChecked.Value ? 
			            RefrigerantType.R22 : RefrigerantType.R410A;
			        if (AppConfig.ConvertingInfo.GetRefrigerantType() != refrigerantType)
			        {
			            AppConfig.ConvertingInfo.SetRefrigerantType(refrigerantType);
			            UpdateUnitSITxtBlock();
			            AppConfigHelper.Save(new Dictionary<string, string>() 
                        {
                        {"selectedRef",((int)refrigerantType).ToString()}
                        }
                            );
			        }
			}
        }
		
        #endregion
	
        /// <summary>
        /// Stops the running-time timer, closes the saving helper, stops the port and any playback,
        /// then stops both database background helpers.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _totalRunningTimeTimer.Stop();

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

        /// <summary>
        /// Shows this machine's register code in a modal dialog.
        /// </summary>
        private void FetchRegisterInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            RegisteringInfoOutputDlg win1 = new RegisteringInfoOutputDlg(registerCode);
            win1.Owner = this;
            win1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            win1.ShowInTaskbar = false;
            win1.ShowDialog();
					
        }

        private void RegisterProductBtn_Click(object sender, RoutedEventArgs e)
        {         
            RegisteredCodeInputWnd win2 = new RegisteredCodeInputWnd();
            win2.Owner = this;
            win2.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            win2.ShowInTaskbar = false;
            win2.ShowDialog();
        }
        #region Command handlers

        /// <summary>
        /// Restart returns to the connection page, where a new monitor can be started.
        /// </summary>
        private static void ExeRestartMonitorCmd(object sender, ExecutedRoutedEventArgs e)
        {
            ((MWindow)System.Windows.Application.Current.MainWindow).SetConnectionPage();
        }

        /// <summary>
        /// Restart is only allowed from None mode and only when raised from a control.
        /// </summary>
        private static void CanExeRestartMonitorCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.Control
                && App.DbgContext.IsMonitoring == MonitorStatus.None)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }


        /// <summary>
        /// Resets the current receiver, clears the old job and UI and enters ConnectUI. If the port
        /// is closed it loads the first receiver and opens the port, then stamps start times and
        /// starts the timers.
        /// </summary>
        public static void ExeStartMonitorCmd(object sender, ExecutedRoutedEventArgs e)
        {
            AppDebugInfoHelper.WriteLine("Start Monitor...");
            // Whatever receiver is current, dispatcher or protocol, is reset so it parses from a
            // clean state.
            IProtocol nullProtocol = ((MWindow)System.Windows.Application.Current.MainWindow)._communicationMgr.GetNextReceiver();
            if ( nullProtocol != null)
            {
                nullProtocol.Reset();
            }

            ((MWindow)System.Windows.Application.Current.MainWindow).ClearMonitorJob(true);
            App.DbgContext.IsMonitoring = MonitorStatus.ConnectUI;

            // An already open port is reused without loading a new receiver.
            if (!((MWindow)System.Windows.Application.Current.MainWindow).CommMgr.IsComPortOpen())
            {
                try
                {
                    ((MWindow)System.Windows.Application.Current.MainWindow).LoadNullProtocol();
                    // A false return or an IOException shows the error dialog and leaves the mode
                    // at ConnectUI without starting any timers.
                    if (!((MWindow)System.Windows.Application.Current.MainWindow).CommMgr.StartMonitor())
                    {
                        ShowSerialPortOpenErrDlg();
                        return;
                    }
                }
                catch (IOException ex)
                {
                    ShowSerialPortOpenErrDlg();

                    StringBuilder sb = new StringBuilder();
                    sb.Append("ExeStartMonitorCmd Error:");
                    sb.Append(ex.Message);
                    AppDebugInfoHelper.WriteLine(sb.ToString());
                    return;
                }
            }

            // BgnSampleTime and CurrentSampleTime start equal at the monitor start.
            App.DbgContext.CurrentSampleTime = DateTime.Now;
            App.DbgContext.BgnSampleTime = App.DbgContext.CurrentSampleTime;

            ((MWindow)System.Windows.Application.Current.MainWindow).StartMonitorJob();
            AppDebugInfoHelper.WriteLine("Start Monitor Successful");
        }

        public static void ShowSerialPortOpenErrDlg()
        {
            if (_isShowingSerialPortOpenErrDlg == false)
            {
                String caption = AppResourcesDic.TryFindResource("Warning");
                String warningText = AppResourcesDic.TryFindResource("SerialPortOpenError");
                InfoWindow warningWin = new InfoWindow(caption, warningText, true, false);
                warningWin.Owner = System.Windows.Application.Current.MainWindow;
                warningWin.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                warningWin.ShowInTaskbar = false;
                // The flag is set around the modal ShowDialog, so re-entrant calls during it
                // return at once.
                _isShowingSerialPortOpenErrDlg = true;
                warningWin.ShowDialog();
                _isShowingSerialPortOpenErrDlg = false;

                AppDebugInfoHelper.WriteLine("Start Monitor Fail:SerialPortOpenError");
            }
        }

        /// <summary>
        /// Stops the port and timers but keeps the UI, so the last values stay visible.
        /// </summary>
        private static void ExeStopMonitorCmd(object sender, ExecutedRoutedEventArgs e)
        {

            if (((MWindow)System.Windows.Application.Current.MainWindow).CommMgr.IsComPortOpen())
            {
                ((MWindow)System.Windows.Application.Current.MainWindow).CommMgr.StopMonitor();
            }

            ((MWindow)System.Windows.Application.Current.MainWindow).ClearMonitorJob(false);
            AppDebugInfoHelper.WriteLine("Stop Monitor Successful");
        }

        /// <summary>
        /// Full stop: detaches the detecting dispatcher and clears the receiver, stops the port,
        /// then clears the timers and the UI.
        /// </summary>
        public static void ExeStopMonitorCmd()
        {
            if (App.DbgContext.Receivers.Count != 0)
            {
                ProtDispatcherEx dispatcher = App.DbgContext.Receivers["TestTool"] as ProtDispatcherEx;
                if (dispatcher != null)
                {
                    dispatcher.ExProtocolIdGet -=
                        new CompDispInfo.ProtocolIdGetEventHandler((System.Windows.Application.Current.MainWindow as MWindow).Dispatcher_ExProtocolIdGet);
                    (System.Windows.Application.Current.MainWindow as MWindow)._communicationMgr.SetNextReceiver(null);
                }
            }

            if (((MWindow)System.Windows.Application.Current.MainWindow).CommMgr.IsComPortOpen())
            {
                ((MWindow)System.Windows.Application.Current.MainWindow).CommMgr.StopMonitor();
            }

            ((MWindow)System.Windows.Application.Current.MainWindow).ClearMonitorJob(true);
            AppDebugInfoHelper.WriteLine("Stop Monitor Successful");
        }

        /// <summary>
        /// Stop is only offered in Monitor mode.
        /// </summary>
        private static void CanExeStopMonitorCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.Control
                && App.DbgContext.IsMonitoring == MonitorStatus.Monitor)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void ExeStartPlaybackCmd(object sender, ExecutedRoutedEventArgs e)
        {
            OperatePlayback();
        }

        /// <summary>
        /// Playback is offered from the connection page when no connection is in progress, and
        /// during Replay, where the same button pauses and continues.
        /// </summary>
        private static void CanExeStartPlaybackCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.Control
                && ((App.DbgContext.IsMonitoring == MonitorStatus.ConnectUI && !ConnectionPage.IsConnecting)
                || App.DbgContext.IsMonitoring == MonitorStatus.Replay))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Stop puts the button back to its start image and label, then stops and drops the
        /// playback helper.
        /// </summary>
        private void ExeStopPlaybackCmd(object sender, ExecutedRoutedEventArgs e)
        {
            App.DbgContext.IsMonitoring = MonitorStatus.None;
			StartPlaybackBtn.LargeImageSource = new BitmapImage(new Uri("/CentralACDebugger;component/Images/startPlayback.png", UriKind.Relative));
			StartPlaybackBtn.Label = (string)TryFindResource("StartPlayback");
            ((MWindow)System.Windows.Application.Current.MainWindow).StopPlayback();
        }

        private static void CanExeStopPlaybackCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.Control
                && App.DbgContext.IsMonitoring == MonitorStatus.Replay)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private static void ExeCaptureScreenCmd(object sender, ExecutedRoutedEventArgs e)
        {          
            CapturingScreenHelper.CaptureScreen();
        }

        private static void CanExeCaptureScreenCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.Control)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// For a CommandBinding handler the sender is the element holding the binding, here the
        /// main window. The chosen path is saved as "dataPath".
        /// </summary>
        private static void ExeChangeDatabaseSavingPathCmd(object sender, ExecutedRoutedEventArgs e)
        {
            MWindow mWin = sender as MWindow;

            ChangePathDlg win1 = new ChangePathDlg(AppConfig.DataDir);
            win1.Owner = mWin;
            win1.ShowInTaskbar = false;
            win1.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            if (win1.ShowDialog() == true)
            {
                AppConfig.DatabaseBaseDir = win1.DatabaseSavingPath;
                AppConfigHelper.Save(new Dictionary<string, string>() 
                            {
                            {"dataPath", AppConfig.DatabaseBaseDir}
                            }
                                );
            }
        }

        /// <summary>
        /// The path can only be changed on the connection page while not connecting.
        /// </summary>
        private static void CanExeChangeDatabaseSavingPathCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.Control
                && App.DbgContext.IsMonitoring == MonitorStatus.ConnectUI && !ConnectionPage.IsConnecting)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Opens the data directory in Explorer; start failures are only logged.
        /// </summary>
        private static void ExeOpenDataFolderCmd(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Process.Start("Explorer", AppConfig.DatabaseBaseDir);
            }
            catch (Exception ex)
            {
                AppDebugInfoHelper.WriteLine(ex.Message);
            }
        }

        private static void CanExeOpenDataFolderCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.Control)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region 回放

        /// <summary>
        /// Clears the UI, shows the text page and starts a new playback helper on the selected
        /// database and interval.
        /// </summary>
        private void StartPlayback()
        {
            ClearUI();
            SetCurrentUIPage(this._textPage);
            _playbackHelper = new DatabaseSourcePlaybackHelper(this, this._devices, this._iDevDataUpdateHelper, App.DbgContext.CurrentPlaybackDatabaseFilePath, App.DbgContext.CurrentPlaybackInterval);
            _playbackHelper.Start();
        }

        /// <summary>
        /// The helper reference is dropped after stopping, so StartPlayback builds a new one each
        /// time.
        /// </summary>
        private void StopPlayback()
        {
            this._playbackHelper.Stop();
            this._playbackHelper = null;
        }
        #endregion

        #region 外部接口

        /// <summary>
        /// The group number is narrowed to ushort for Devices.
        /// </summary>
        public void RemoveRawDeviceGroup(Int32 devGroupNO)
        {
            this._devices.RemoveDevGroup((ushort)devGroupNO);
        }

        
     
        private void dispSettingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Others_Click(sender, e);
        }

        private void databaseSettingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DatabaseSavingSetting_Click(sender, e);
        }

        private void AboutBtn_Click(object sender, RoutedEventArgs e)
        {
            AboutDlg win = new AboutDlg();
            win.Owner = this;
            win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            win.ShowInTaskbar = false;
            win.ShowDialog();
        }

        /// <summary>
        /// Picks the help PDF by language. In the IsNoCard case only Cht and Eng exist; a missing
        /// file or a failed launch does nothing.
        /// </summary>
        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            string filePath = String.Empty;

            if (AppConfig.IsNoCard)
            {
                if (AppConfig.LanguageId == LocaleInfo.ChtId)
                {
                    filePath = AppConfig.ExecutableFilePath + @"\doc\helpCht.pdf";
                }
                else
                {
                    filePath = AppConfig.ExecutableFilePath + @"\doc\helpEng.pdf";
                }
            }
            else
            {
                if (AppConfig.LanguageId == LocaleInfo.ChsId)
                {
                    filePath = AppConfig.ExecutableFilePath + @"\doc\helpChs.pdf";
                }
                else if (AppConfig.LanguageId == LocaleInfo.ChtId)
                {
                    filePath = AppConfig.ExecutableFilePath + @"\doc\helpCht.pdf";
                }
                else
                {
                    filePath = AppConfig.ExecutableFilePath + @"\doc\helpEng.pdf";
                }
            }
            
            if (File.Exists(filePath))
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// When the window loses activation, both pages get their lost-focus handling.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            this._debugPage.Page_LostFocus(null, null);
            this._textPage.Page_LostFocus(null, null);
        }

        #endregion
        #region 播放设置

        /// <summary>
        /// The slider runs from 0 to the total number of minutes, which is also shown as text.
        /// </summary>
        public void SetPlaybackSliderRange(int totalMins)
        {
            this.PlaybackSlider.Maximum = totalMins;
            this.PlaybackSlider.Minimum = 0;
            this.totalRecordsContent.Text = totalMins.ToString ();
        }

        public void SetPlaybackSliderBegin()
        {
            this.PlaybackSlider.Value = 0;
        }

        public void SetPlaybackCurrPosTime(DateTime bgnTime)
        {                        
            this.playbackCurrrPos.Text = bgnTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public void ClearPlaybackCurrPosTime()
        {            
            this.playbackCurrrPos.Text = "";
        }

        /// <summary>
        /// Only user moves seek. Tag is null before playback first advances and true during
        /// programmatic steps, and both cases return early.
        /// </summary>
        private void PlaybackSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.PlaybackSlider.Tag == null)
                return;

            // A seek clears the buffered curves, and the time returned by the helper becomes the
            // shown position when it is not null.
            if ((Boolean)this.PlaybackSlider.Tag == false)
            {                
               this._curvePage.ResetCurvesBuffer();
               DateTime? time = this._playbackHelper.SetPlaybackBeginPos(Convert.ToInt32(e.NewValue));
               if (time != null)
               {
                    this.SetPlaybackCurrPosTime((DateTime)time);
               }
            }
        }

        /// <summary>
        /// The playback panel and the running-info panel are shown alternately, never both at once.
        /// </summary>
        public void SetPlaybackSliderVisible(Visibility visibility)
        {
            this.PlaybackPanel.Visibility = visibility;
            if (visibility == System.Windows.Visibility.Visible)
            {
                this.sampleRunningInfoPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.sampleRunningInfoPanel.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion

        #region 机组机型识别

        /// <summary>
        /// The tree is always updated; the text page only when the group is the current one.
        /// </summary>
        public void RemoveIdleDevWithSameProjNO(int groupAddr, int projNO)
        {
            DevTreePaneInfo.UpdateIdleDevWithSameProjNO(groupAddr, projNO);
            if (App.DbgContext.CurrentDeviceGroup != null && App.DbgContext.CurrentDeviceGroup.Addr == groupAddr)
            {
                this._textPage.RemoveIdleDevWithSameProjNO(projNO);
            }
        }

        #endregion

        /// <summary>
        /// Tag is true during the step, so ValueChanged treats it as playback progress and does not
        /// seek.
        /// </summary>
        public void IncPlaybackScrollbarPos(DateTime samplingTime)
        {
            this.PlaybackSlider.Tag = true;
            this.PlaybackSlider.Value += 1;
            this.PlaybackSlider.Tag = false;
            this.SetPlaybackCurrPosTime(samplingTime);
        }

        private void themes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// During Replay it toggles pause and continue. Otherwise it asks for a database file, sets
        /// the connection string for .mdb files, enters Replay, unlocks and starts playback.
        /// </summary>
        private void OperatePlayback()
        {
            if (App.DbgContext.IsMonitoring == MonitorStatus.Replay)
            {
                if (this._isPlaybackPaused == true)
                {
                    StartPlaybackBtn.LargeImageSource = new BitmapImage(new Uri("/CentralACDebugger;component/Images/startPlayback.png", UriKind.Relative));
                    StartPlaybackBtn.Label = (string)TryFindResource("PausePlayback");
                    this._playbackHelper.Continue();
                }
                else
                {
                    StartPlaybackBtn.LargeImageSource = new BitmapImage(new Uri("/CentralACDebugger;component/Images/pausePlayback.png", UriKind.Relative));
                    StartPlaybackBtn.Label = (string)TryFindResource("ContinuePlayback");
                    this._playbackHelper.Pause();
                }
                // The flag flips after the call, so it reflects the state the helper is now in.
                this._isPlaybackPaused = !this._isPlaybackPaused;

                return;              
            }

            PlaybackSettingDlg setDlg = new PlaybackSettingDlg();
            setDlg.Owner = System.Windows.Application.Current.MainWindow;
            setDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            setDlg.ShowInTaskbar = false;
            if (setDlg.ShowDialog().Value)
            {
                // A path that does not exist closes the dialog without any change.
                if (File.Exists(setDlg.databaseFilePath.Text))
                {
                    App.DbgContext.CurrentPlaybackDatabaseFilePath = setDlg.databaseFilePath.Text;

                    (System.Windows.Application.Current.MainWindow as MWindow).UpdateTimeTxtBlockContent("");
                    var tempStrings = setDlg.databaseFilePath.Text.Split('\\');
                    // The database password is derived from the second underscore-separated part
                    // of the file name, so a file name without an underscore is not replayed.
                    var tempItems = tempStrings.Last().Split('_');
                    String extension = Path.GetExtension(tempStrings.Last());

                    try
                    {
                        // Only .mdb files change the connection string; other extensions replay
                        // with the one already set.
                        if (extension == ".mdb")
                        {
                            App.DbgContext.SetDeviceCurveDataHelperConnectionString(
                                String.Format(App.DbgContext.ConnectionFormatString,
                                                setDlg.databaseFilePath.Text, Utils.GenerateDbPwd(tempItems[1] + "Jalsato")));
                        }
                    }
                    catch (Exception ex)
                    {
                        AppDebugInfoHelper.WriteLine("OperatePlayback:" + ex.Message);
                        return;
                    }
                    
                    // Replay must be set before unlocking, because UnLockInternalEx keeps the
                    // settings menu and debug button disabled in that mode.
                    App.DbgContext.IsMonitoring = MonitorStatus.Replay;
			    
					StartPlaybackBtn.Label = (string)TryFindResource("PausePlayback");
                    (System.Windows.Application.Current.MainWindow as MWindow).UnLockInternalEx();
                    (System.Windows.Application.Current.MainWindow as MWindow).StartPlayback();  
                }      
            }
        }
    }
}
