/*
 * Replays recorded device samples from an OLE DB database into live Device objects, and drives the
 * host window's playback slider, curves and scrollbar. Start sizes the slider from the join
 * table's row count and ITY range, then loads the device list and the column-to-parameter map over
 * one connection. It registers the devices through PlaybackDevInfo and then starts a worker
 * thread. On each tick the worker opens a new connection and reads one join record under
 * _fetchedRecordIdLock. It then reads every listed table's rows for that ITY, pushes the values
 * into the devices and marshals curve and scrollbar updates onto the UI dispatcher.
 * SetPlaybackBeginPos moves the read cursor under the same lock, Pause and Continue share static
 * state, and Stop sets the flag that ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics;
using InterfaceLib;
using System.Threading;

namespace CentralACDebugger
{
    /// <summary>
    /// Expected use is to construct it, call Start once, steer with Pause, Continue and
    /// SetPlaybackBeginPos, then call Stop; the worker thread and the public methods share the
    /// instance fields.
    /// </summary>
    public class P7EDatabaseSourcePlaybackHelper
    {
        protected string _selectDevicesSql
            = "select * from ZDevices";
        protected string _selectTableColsInfoSql
            = "SELECT * FROM ZTableColsInfo";
        /// <summary>
        /// Used only on the first tick, so playback begins at the row with the lowest Id.
        /// </summary>
        protected string _firFetchJoinRecordSql
            = "SELECT TOP 1 * FROM ZJoinTable ORDER By Id";
        /// <summary>
        /// Used on every later tick to read the row whose Id equals _fetchedRecordId.
        /// </summary>
        protected string _noFirFetchJoinRecordSql
            = "SELECT * FROM ZJoinTable WHERE Id = @id";
        protected string _selDevDataFormatString
            = "SELECT * FROM {0} WHERE ITY =@ity";
        /// <summary>
        /// Column ordinals into each ZDevices row as read by GetDevices.
        /// </summary>
        protected int _devAddrIndex = 1;
        protected int _mainProtVerIndex = 2;
        protected int _devProtVerIndex = 3;
        protected int _devIdIndex = 4;
        protected int _projectNOIndex = 5;
        /// <summary>
        /// Left at the default 0, so the group number is read from the first ZDevices column, and
        /// the table name (_tableNameIndex) from the first ZTableColsInfo column.
        /// </summary>
        protected int _groupNOIndex;
        protected int _tableNameIndex;
        /// <summary>
        /// Ordinals into ZTableColsInfo rows: column 1 is the data column position, column 2 the
        /// packed parameter code.
        /// </summary>
        protected int _colIndex = 1;
        protected int _paramIndex = 2;
        /// <summary>
        /// Ordinals into ZJoinTable rows; _joinTblIdIndex stays 0, so the Id is read from the first
        /// column.
        /// </summary>
        protected int _joinTableNamesIndex = 1;
        protected int _joinTableITYIndex = 2;
        protected int _joinTableSamplingTimeIndex = 3;
        protected int _joinTblIdIndex;
        /// <summary>
        /// After the constructor this holds the formatted OLE DB connection string when formatting
        /// succeeds, otherwise the raw path.
        /// </summary>
        protected string _databaseFilePath;
        protected int _interval;
        protected IDevices _idevs;
        protected IDevDataUpdated _iDevDataUpdated;
        protected Thread _playbackThread;
        /// <summary>
        /// Id of the next join record to read; the worker advances it and SetPlaybackBeginPos
        /// overwrites it, both under _fetchedRecordIdLock.
        /// </summary>
        protected int _fetchedRecordId;
        /// <summary>
        /// Set by Stop and checked by the worker twice per iteration, before and after any pause
        /// wait.
        /// </summary>
        protected bool _hasPlaybackStopped;
        protected bool _isDefaultDatabase = true;
        /// <summary>
        /// True until the first LoadJoinRecord call, which then switches to fetching by Id.
        /// </summary>
        protected bool _isFetchFirRecord = true;
        /// <summary>
        /// GetPlaybackCountInfo reads its three results by ordinal: 0 count, 1 max ITY, 2 min ITY.
        /// </summary>
        protected string _joinRecordCountSql =
            "SELECT COUNT(*) AS Cnt,MAX(TableITY) AS MaxITY,MIN(TableITY) AS MinITY FROM ZJoinTable";
        /// <summary>
        /// Picks the earliest-sampled join record whose ITY is at or above the given value; used
        /// both at start and for seeking.
        /// </summary>
        protected string _joinTabelBeginPosRecord =
            "SELECT TOP 1 Id,SampleTime FROM ZJoinTable WHERE TableITY >= @tableITY ORDER BY [SampleTime]";
        protected string _selectErrorColSql =
            @"SELECT Name,ColIndex FROM ZTableColsInfo WHERE ParamIndex IN ({0}) AND (Name IN ('{1}', '{2}', 'HWPs', 'IDUs', 'NewFANs', 'WTs'))";
        protected string _selectColNameSql =
            @"SELECT TOP 1 * FROM {0}";
        protected string _selectErrorTimesSql =
            @"SELECT ITY,Sampletime FROM {0} WHERE [{1}] IN (True) ORDER By ITY";
        /// <summary>
        /// Count is the number of playback steps, that is the join rows divided by
        /// AppConfig.CurveDBSampleInterval; it sets the slider range.
        /// </summary>
        private struct PlaybackCountInfo
        {
            public int Count {get;set;}

            public int MaxITY { get; set; }

            public int MinITY { get; set; }
        }

        private PlaybackCountInfo _playbackCountInfo;
        /// <summary>
        /// Static, so pause state and its wake event are shared by every instance of this class.
        /// </summary>
        private static bool _isPausing = false;
        /// <summary>
        /// AutoResetEvent: each Set releases one waiting thread and then resets itself.
        /// </summary>
        private static AutoResetEvent _continueEvt = new AutoResetEvent(false);
        protected object _fetchedRecordIdLock = new object();
        /// <summary>
        /// Table name mapped to (column ordinal -&gt; packed code); the code's high byte is the
        /// class id or main category and its low byte the parameter index.
        /// </summary>
        protected Dictionary<string, Dictionary<int, ushort>> _tableColPosVsParamIndexMap;
        /// <summary>
        /// Ordinal of the data-table column whose value packs the group number in the high byte and
        /// the local address in the low byte.
        /// </summary>
        protected int _groupNOAndDevAddrPos = 1;
        protected List<PlaybackDeviceBase> _devices;
        private P7EMWindow _host;

        /// <summary>
        /// Builds the connection string from the file name, using the second underscore-separated
        /// part of the name. For "D_X.mdb" that part is "X.mdb", extension included.
        /// </summary>
        public P7EDatabaseSourcePlaybackHelper(
            P7EMWindow host,
            IDevices idevs, 
            IDevDataUpdated iDevDataUpdated,
            string databaseFilePath,
            int interval)
        {
            _host = host;
            _idevs = idevs;
            _iDevDataUpdated = iDevDataUpdated;
            _databaseFilePath = databaseFilePath;
            _interval = interval;
            string[] pathElems = _databaseFilePath.Split('\\');
            string dbExtension = Path.GetExtension(pathElems.Last());
            // With no underscore in the file name, eles[1] throws inside the try, and
            // _databaseFilePath keeps the unformatted path.
            string[] eles = pathElems.Last().Split('_');
            try
            {
               // Both keys are subtracted from numeric column values in LoadDeviceData; at 0 the
               // values pass through unchanged.
               DebuggerContext.Key1 = 0;
               DebuggerContext.Key2 = 0;
               _databaseFilePath = string.Format(App.DbgContext.ConnectionFormatString, _databaseFilePath, Utils.GenerateDbPwd(eles[1] + "Jalsato"));
            }
            catch(Exception expt)
            {
            }
            
            string cnnstring = _databaseFilePath;
        }

        /// <summary>
        /// Returned as the default (Id 0, SampleTime DateTime.MinValue) when no join row matches.
        /// </summary>
        private struct JoinBgnRecord {
            public int Id { get; set; }

            public DateTime SampleTime {
                get;set;
            }
        }

        /// <summary>
        /// Worker loop that runs one playback step per iteration until _hasPlaybackStopped is set,
        /// sleeping the current playback interval between steps.
        /// </summary>
        protected static void PlaybackThreadFunc(object stateInfo)
        {
            P7EDatabaseSourcePlaybackHelper helper = stateInfo as P7EDatabaseSourcePlaybackHelper;
            if (helper != null)
            { 
                while (!helper._hasPlaybackStopped)
                {
                    // A pause only takes effect here, at the top of an iteration, so a step
                    // already in progress always finishes.
                    if (_isPausing)
                    {
                        _continueEvt.WaitOne();
                    }
                    // Stop sets the event to release a paused worker, so the stop flag must be
                    // rechecked before touching the database again.
                    if (helper._hasPlaybackStopped)
                        break;

                    using (OleDbConnection conn = new OleDbConnection(helper._databaseFilePath))
                    {
                        conn.Open();
                        try
                        {
                            string tableNames;
                            int synInsertedITY;
                            DateTime samplingTime;
                            // The lock keeps SetPlaybackBeginPos from changing _fetchedRecordId
                            // between reading the Id and advancing it.
                            lock (helper._fetchedRecordIdLock)
                            {
                                LoadJoinRecord(conn, helper, out tableNames, out synInsertedITY, out samplingTime);
                            }
                            // Empty when no join row has the requested Id, for example past the
                            // last record; the cursor then stays put and the same Id is queried
                            // every tick until a seek moves it.
                            if (tableNames != string.Empty)
                            {
                                App.DbgContext.CurrentSampleTime = samplingTime;
                                // Device values are loaded before the curve sample is added, so
                                // the curve sees this step's values.
                                LoadDeviceData(conn, helper, tableNames, synInsertedITY, samplingTime);
                                helper.AddCurveSample(samplingTime);
                                // Both UI updates use Dispatcher.Invoke, so the worker blocks
                                // until the UI thread has run them.
                                IncPlaybackScrollbarPos(samplingTime);
                                tableNames = string.Empty;
                            }
                        }
                        catch(OleDbException exp)
                        {
                            Trace.WriteLine(exp.Message);
                            StringBuilder sb = new StringBuilder();
                            sb.Append("DatabaseSourcePlaybackHelper.PlaybackThreadFunc:");
                            sb.Append(exp.Message);
                            AppDebugInfoHelper.WriteLine(exp.Message);
                        }

                        conn.Close();
                    }
                   
                    // The interval is read again each tick, so a change to CurrentPlaybackInterval
                    // applies from the next step.
                    Thread.Sleep(App.DbgContext.CurrentPlaybackInterval);
                }
            }
        }

        /// <summary>
        /// Reads one join record and returns its comma-separated table names, ITY and sample time.
        /// When no row is found, the outputs stay empty, 0 and the current time.
        /// </summary>
        private static void LoadJoinRecord(OleDbConnection conn, P7EDatabaseSourcePlaybackHelper playbackHelper, out string tableNames, out int synInsertedITY, out DateTime samplingTime)
        {
            using (OleDbCommand joinTableCmd = new OleDbCommand())
            {
                joinTableCmd.CommandType = CommandType.Text;
                joinTableCmd.Connection = conn;
                // The flag is cleared here, so only the very first call uses the TOP 1 query.
                if (playbackHelper._isFetchFirRecord)
                {
                    joinTableCmd.CommandText = playbackHelper._firFetchJoinRecordSql ;
                    playbackHelper._isFetchFirRecord = false;
                }
                else
                {
                    joinTableCmd.CommandText = playbackHelper._noFirFetchJoinRecordSql ;
                    if (!joinTableCmd.Parameters.Contains("@id"))
                    {
                        joinTableCmd.Parameters.Add(new OleDbParameter("@id", SqlDbType.Int));
                    }
                    joinTableCmd.Parameters["@id"].Value = playbackHelper._fetchedRecordId;
                }
                OleDbDataReader reader = joinTableCmd.ExecuteReader();
                tableNames = string.Empty;
                synInsertedITY = 0;
                samplingTime = DateTime.Now;
                while (reader.Read())
                {
                    // The Id is read only to compute the next cursor value below.
                    playbackHelper._fetchedRecordId = reader.GetInt32(playbackHelper._joinTblIdIndex);
                    tableNames = reader.GetString(playbackHelper._joinTableNamesIndex);
                    synInsertedITY = reader.GetInt32(playbackHelper._joinTableITYIndex);
                    samplingTime = reader.GetDateTime(playbackHelper._joinTableSamplingTimeIndex);
                    // Steps ahead by CurveDBSampleInterval, e.g. Id 100 with interval 10 makes the
                    // next fetch Id 110. Ids between are skipped, and the stepping assumes
                    // contiguous Ids.
                    playbackHelper._fetchedRecordId = playbackHelper._fetchedRecordId + AppConfig.CurveDBSampleInterval;
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Marshals the scrollbar advance onto the UI thread and waits for it; does nothing when
        /// there is no running WPF Application.
        /// </summary>
        private static void IncPlaybackScrollbarPos(DateTime samplingTime)
        {
            if (Application.Current != null)
            {             
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new IncPlaybackScrollbarPosDelegate(IncPlaybackScrollbarPosInternal), samplingTime);
            }
        }

        private delegate void IncPlaybackScrollbarPosDelegate(DateTime samplingTime);

        private static void IncPlaybackScrollbarPosInternal(DateTime samplingTime)
        {
            (Application.Current.MainWindow as CentralACDebugger.P7EMWindow).IncPlaybackScrollbarPos(samplingTime);
        }
        
        /// <summary>
        /// For each table named in the join record, reads that table's rows with the matching ITY.
        /// Each row is routed to the device found by group and local address, and each mapped
        /// column is added as a bool or double sample stamped with samplingTime.
        /// </summary>
        private static void LoadDeviceData(OleDbConnection conn, P7EDatabaseSourcePlaybackHelper playbackHelper, string tableNames, int synInsertedITY, DateTime samplingTime)
        {
            if (tableNames == string.Empty)
            {
                return;
            }

            string[] tableNameArry = tableNames.Split(',');
            if (tableNameArry.Length == 0) 
            {
                return;
            }

            using (OleDbCommand devTableCmd = new OleDbCommand())
            {
                devTableCmd.Connection = conn;
                devTableCmd.CommandType = CommandType.Text;
                // One @ity parameter is created and reused; only CommandText changes per table.
                devTableCmd.Parameters.Add(new OleDbParameter("@ity", SqlDbType.Int));
                
                for (int i = 0; i < tableNameArry.Length; i++)
                {
                    string item = tableNameArry[i];
                    // Brackets the name and doubles any ']', e.g. a]b becomes [a]]b], so the name
                    // stays one identifier inside the SQL text.
                    string selDevTableRecordsSql = string.Format(playbackHelper._selDevDataFormatString, "[" + item.Replace("]", "]]") + "]");
                    devTableCmd.CommandText = selDevTableRecordsSql;
                    devTableCmd.Parameters["@ity"].Value = synInsertedITY;

                    try
                    {
                        OleDbDataReader reader = devTableCmd.ExecuteReader();
                        while (reader.Read())
                        {                          
                            // Rows from tables with no ZTableColsInfo entry are read but
                            // contribute nothing.
                            if (playbackHelper._tableColPosVsParamIndexMap.ContainsKey(item))
                            {
                                //calculate the localaddr
                                ushort groupNOAndDevAddr = (ushort)reader.GetInt32(playbackHelper._groupNOAndDevAddrPos);
                                // Example: 0x0305 gives group 3 and local address 5, matching how
                                // PlaybackDevInfo registers devices.
                                byte groupNO = (byte)((groupNOAndDevAddr >> 8) & 0xFF);
                                byte localAddr = (byte)(groupNOAndDevAddr & 0xFF);
                                // Devices not registered in PlaybackDevInfo return null here, and
                                // their rows are skipped.
                                Device device = playbackHelper._idevs.GetDeviceByIp(groupNO, localAddr);
                                
                                if (device != null)
                                {
                                    foreach (var kp in playbackHelper._tableColPosVsParamIndexMap[item])
                                    {                                      
                                        // The column's CLR type name selects the conversion;
                                        // String and any type not listed add no value.
                                        string colType = reader.GetFieldType(kp.Key).Name;
                                        // Example: code 0x1A07 gives class id 0x1A and parameter
                                        // index 7.
                                        byte classIdOrMainCatgry = (byte)((kp.Value >> 8) & 0xFF);
                                        byte paramIndex = (byte)(kp.Value & 0xFF);

                                        switch (colType)
                                        {
                                            case "String":
                                                break;
                                            case "Boolean":
                                                // A read that throws, such as on a null field, still
                                                // records a sample, as false here and as 0 in the
                                                // numeric cases.
                                                try
                                                {
                                                    device.AddBoolValue(classIdOrMainCatgry, paramIndex, reader.GetBoolean(kp.Key), samplingTime);
                                                }
                                                catch
                                                {
                                                    device.AddBoolValue(classIdOrMainCatgry, paramIndex, false, samplingTime);
                                                }
                                                break;
                                            case "Int16":
                                                try
                                                {
                                                    // Int16 values are offset by Key2 and Double values
                                                    // by Key1.
                                                    device.AddDoubleValue(classIdOrMainCatgry, paramIndex, reader.GetInt16(kp.Key) - DebuggerContext.Key2, samplingTime);
                                                }
                                                catch
                                                {
                                                    device.AddDoubleValue(classIdOrMainCatgry, paramIndex, 0, samplingTime);
                                                }
                                                break;
                                            case "Double":
                                            try
                                            {
                                                device.AddDoubleValue(classIdOrMainCatgry, paramIndex, reader.GetDouble(kp.Key) - DebuggerContext.Key1, samplingTime);
                                            }
                                            catch
                                            {
                                                device.AddDoubleValue(classIdOrMainCatgry, paramIndex, 0, samplingTime);
                                            }
                                                break;
                                        }                          
                                    }
                                }
                            }
                        }
                        reader.Close();
                    }
                    catch (OleDbException exp)
                    {
                        Trace.WriteLine(exp.Message);
                        StringBuilder sb = new StringBuilder();
                        sb.Append("DatabaseSourcePlaybackHelper.LoadDeviceData:");
                        sb.Append(tableNames);
                        sb.Append(" ");
                        sb.Append(exp.Message);
                        AppDebugInfoHelper.WriteLine(exp.Message);
                    }
                }
            }      
        }
        
        /// <summary>
        /// Builds the table -&gt; (column ordinal -&gt; packed parameter code) map from
        /// ZTableColsInfo. A repeated table and column pair makes Dictionary.Add throw
        /// ArgumentException, which the OleDbException handler does not catch.
        /// </summary>
        protected Dictionary<string, Dictionary<int, ushort>> GetTableColsInfo(OleDbConnection conn)
        {
            Dictionary<string, Dictionary<int, ushort>> map = new Dictionary<string, Dictionary<int, ushort>>();
            using (OleDbCommand tableColsCmd = new OleDbCommand())
            {
                tableColsCmd.CommandType = CommandType.Text;
                tableColsCmd.CommandText = _selectTableColsInfoSql;
                tableColsCmd.Connection = conn;
                if (conn != null)
                {
                    try
                    {
                        OleDbDataReader reader = tableColsCmd.ExecuteReader();

                        while (reader.Read())
                        {
                            string tableName = reader.GetString(_tableNameIndex);
                            int colIndex = reader.GetInt32(_colIndex);
                            ushort paramIndex = (ushort)reader.GetInt32(_paramIndex);

                            if (map.ContainsKey(tableName))
                            {
                                map[tableName].Add(colIndex, paramIndex);
                            }
                            else
                            {
                                Dictionary<int, ushort> colIndxVsParamIndx = new Dictionary<int, ushort>();
                                colIndxVsParamIndx.Add(colIndex, paramIndex);
                                map.Add(tableName, colIndxVsParamIndx);
                            }
                        }
                    }
                    catch (OleDbException e)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("DatabaseSourcePlaybackHelper.GetTableColsInfo:");
                        sb.Append(" ");
                        sb.Append(e.Message);
                        AppDebugInfoHelper.WriteLine(e.Message);
                    }
                }
            }

            // Returns null rather than an empty map, and Start treats null as a reason not to play
            // back.
            return map.Count == 0 ? null : map;
        }

        /// <summary>
        /// Reads ZDevices and builds a PlaybackCANDevice for each row whose device id falls in the
        /// "P7E" category; rows of other categories are skipped.
        /// </summary>
        protected List<PlaybackDeviceBase> GetDevices(OleDbConnection conn)
        {
            List<PlaybackDeviceBase> devs = new List<PlaybackDeviceBase>();
            using (OleDbCommand devsCmd = new OleDbCommand())
            {
                devsCmd.CommandType = CommandType.Text;
                devsCmd.CommandText = _selectDevicesSql;
                devsCmd.Connection = conn;
                if (conn != null)
                {
                    try
                    {
                        OleDbDataReader devReader = devsCmd.ExecuteReader();
                        while (devReader.Read())
                        {
                            int devId = devReader.GetInt32(_devIdIndex);
                            int mainProtVersion = devReader.GetInt32(_mainProtVerIndex);
                            // The frame tables are cleared and protocols re-initialised once per
                            // row, so after the loop they reflect the last row's main protocol
                            // version.
                            P7EFrameHelper.BitsDT.Clear();
                            P7EFrameHelper.CompDT.Clear();
                            AppConfig.MachineStyleId = mainProtVersion;
                            ((P7EMWindow)Application.Current.MainWindow).InitProtocols(AppConfig.MachineStyleId);

                            string devCat = DevIdMgr.GetDevCatagory(devId);
                            switch(devCat)
                            {
                                case "P7E":
                                    PlaybackCANDevice d
                                    = new PlaybackCANDevice
                                    {
                                        GroupNO = (byte)devReader.GetInt32(_groupNOIndex),
                                        DevAddr = (byte)devReader.GetInt32(_devAddrIndex),
                                        MainProtVersion = (ushort)devReader.GetInt32(_mainProtVerIndex),
                                        DevProtVersion = (ushort)devReader.GetInt32(_devProtVerIndex),
                                        DevId = (ushort)devReader.GetInt32(_devIdIndex),
                                        ProjectNO = (ushort)devReader.GetInt32(_projectNOIndex)
                                    };
                                    devs.Add(d);
                                    break;
                            }
                        }
                    }
                    catch (OleDbException e)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("DatabaseSourcePlaybackHelper.GetDevices:");
                        sb.Append(" ");
                        sb.Append(e.Message);
                        AppDebugInfoHelper.WriteLine(e.Message);
                    }
                }
            }

            // Null when no P7E device was read or the query failed before any row, which makes
            // Start return early.
            return devs.Count == 0 ? null : devs;
        }

        /// <summary>
        /// Turns each loaded P7E device with known protocol metadata into a Device. Each Device is
        /// seeded with its ids and versions, given a display name and registered by group and
        /// address for LoadDeviceData to find.
        /// </summary>
        protected void PlaybackDevInfo()
        {
            foreach (var item in _devices)
            {
                if (DevIdMgr.GetDevCatagory(item.DevId) == "P7E"
                    &&
                    (ProtocolMetas.GetProtocolMeta(string.Format("P7E_*_{0}", item.MainProtVersion)) != null))
                {
                    // Format {1,4:X4} writes DevId as four hex digits, e.g. DevId 0x12 with main
                    // version 3 gives "P7E_0012_3".
                    string devMetaKey = string.Format("{0}_{1,4:X4}_{2}", "P7E", item.DevId, item.MainProtVersion);
                    DeviceMeta dm = DeviceMetas.GetDevMeta(devMetaKey);
                    if(dm!=null)
                    {
                        Device d = DeviceMetas.GetDevMeta(devMetaKey).GenerateDevice();
                        d.IDevUIDataUpdated = _iDevDataUpdated;
                        d.DevInfo.GroupNO = item.GroupNO;
                        d.DevInfo.IpAddress = item.DevAddr;
                        d.DevInfo.Id = item.DevId;
                        d.DevInfo.TemplateVersion = item.MainProtVersion.ToString();
                        d.DevInfo.Version = item.DevProtVersion.ToString();
                        DateTime time = DateTime.Now;
                        // The identity values go in as standard-property samples stamped with the
                        // current time, not a recorded sample time.
                        d.AddDoubleValue((byte)CANMsgTagForPC7E.categoryclassid_std_prop, (byte)CANMsgStdPropMisc.std_devinfo_step4_maintemplateversion, item.MainProtVersion, time);
                        d.AddDoubleValue((byte)CANMsgTagForPC7E.categoryclassid_std_prop, (byte)CANMsgStdPropMisc.std_devinfo_step4_templateversion, item.DevProtVersion, time);
                        d.AddDoubleValue((byte)CANMsgTagForPC7E.categoryclassid_std_prop, (byte)CANMsgStdPropMisc.std_devinfo_step1_devid, item.DevId, time);
                        d.AddDoubleValue((byte)CANMsgTagForPC7E.categoryclassid_std_prop, (byte)CANMsgStdPropMisc.std_projectNO, item.ProjectNO, time);

                        // Addresses 1, 2, 5 and 6 set a prefix; any other address keeps the prefix
                        // already on the meta. Because dm is the shared meta, the prefix set here
                        // stays for later devices built from it.
                        if (d.DevInfo.IpAddress == 1)
                        {
                            dm.DispPrefix = AppResourcesDic.TryFindResource("IDU") ;
                        }
                        else if (d.DevInfo.IpAddress == 2)
                        {
                            dm.DispPrefix = AppResourcesDic.TryFindResource("Wiredcontroller") ;
                        }
                        else if (d.DevInfo.IpAddress == 5)
                        {
                            dm.DispPrefix = AppResourcesDic.TryFindResource("ODU");
                        }
                        else if (d.DevInfo.IpAddress == 6)
                        {
                            dm.DispPrefix = AppResourcesDic.TryFindResource("ODU") + "2";
                        }
                        d.DispName = string.Format("{0}", dm.DispPrefix);

                        // Group and address are the lookup key that LoadDeviceData later passes to
                        // GetDeviceByIp.
                        _idevs.AddDeviceBytIp(
                                (ushort)d.DevInfo.GroupNO,
                                (ushort)d.DevInfo.IpAddress,
                                d);
                    }
                    
                }
            }
        }
        
        /// <summary>
        /// Starts the worker with this instance as its state. The thread is a foreground thread, so
        /// the process waits for the loop to end.
        /// </summary>
        protected void PlaybackDevData()
        {
            _playbackThread =
                new Thread(new ParameterizedThreadStart(PlaybackThreadFunc));
            _playbackThread.Start(this);
        }
        
        private void AddCurveSampleInternal(DateTime samplingTime)
        {
            if (Application.Current.MainWindow as P7EMWindow != null)
            {
                (Application.Current.MainWindow as P7EMWindow).AddCurveSamples(samplingTime);
            }
        }

        private delegate void AddCurveSampleDelegate(DateTime samplingTime);

        /// <summary>
        /// Runs AddCurveSampleInternal on the UI thread and blocks the caller until it finishes;
        /// skipped when no Application is running.
        /// </summary>
        private void AddCurveSample(DateTime samplingTime)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new AddCurveSampleDelegate(AddCurveSampleInternal), samplingTime);
            }
        }

        /// <summary>
        /// Opens its own connection and returns the step count and ITY range. On zero rows or a
        /// database error, Count is left at 0.
        /// </summary>
        private PlaybackCountInfo GetPlaybackCountInfo()
        {
            PlaybackCountInfo playbackCountInfo = new PlaybackCountInfo();
            using (OleDbConnection conn = new OleDbConnection(_databaseFilePath))
            {
                conn.Open();
                OleDbCommand cntJoinRecordCmd = new OleDbCommand();
                cntJoinRecordCmd.CommandType = CommandType.Text;
                cntJoinRecordCmd.CommandText = _joinRecordCountSql;
                cntJoinRecordCmd.Connection = conn;
                try
                {
                    OleDbDataReader reader = cntJoinRecordCmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // The division happens before the conversion, so 105 rows with an interval
                        // of 10 give 10 steps.
                        playbackCountInfo.Count = (int)Math.Floor(Convert.ToDouble(reader.GetInt32(0) / AppConfig.CurveDBSampleInterval));
                        if (playbackCountInfo.Count != 0)
                        {
                            // MaxITY and MinITY keep the stored ITY values unscaled, and are set
                            // only when there is at least one step.
                            playbackCountInfo.MaxITY = reader.GetInt32(1);
                            playbackCountInfo.MinITY = reader.GetInt32(2);
                        }
                    }
                }
                catch (OleDbException exp)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("DatabaseSourcePlaybackHelper.GetPlaybackCountInfo:");
                    sb.Append(" ");
                    sb.Append(exp.Message);
                    AppDebugInfoHelper.WriteLine(exp.Message);
                }
                conn.Close();
            }
            return playbackCountInfo;
        }

        /// <summary>
        /// Returns the earliest-sampled join record with ITY at or above tableITY, using its own
        /// connection. With no match or on error it returns Id 0 and DateTime.MinValue.
        /// </summary>
        private JoinBgnRecord GetBeginPosJoinRecord(int tableITY)
        {
            JoinBgnRecord bgnItem = new JoinBgnRecord();
            using (OleDbConnection conn = new OleDbConnection(_databaseFilePath))
            {
                conn.Open();            
                OleDbCommand bgnjoinRecordCmd = new OleDbCommand();
                bgnjoinRecordCmd.CommandType = CommandType.Text;
                bgnjoinRecordCmd.CommandText = _joinTabelBeginPosRecord;
                bgnjoinRecordCmd.Connection = conn;
                bgnjoinRecordCmd.Parameters.Add(new OleDbParameter("@tableITY", OleDbType.Integer));
                bgnjoinRecordCmd.Parameters["@tableITY"].Value = tableITY;
                try
                {
                    OleDbDataReader reader = bgnjoinRecordCmd.ExecuteReader();
                    while (reader.Read())
                    {
                        bgnItem.Id = reader.GetInt32(0);
                        bgnItem.SampleTime = reader.GetDateTime(1);
                    }
                }
                catch (OleDbException exp)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("DatabaseSourcePlaybackHelper.GetBeginPosJoinRecord:");
                    sb.Append(" ");
                    sb.Append(exp.Message);
                    AppDebugInfoHelper.WriteLine(exp.Message);
                }
                conn.Close();
            }
            return bgnItem;
        }  
        
        /// <summary>
        /// The order matters: the slider is sized first, then devices and the column map are
        /// loaded, devices are registered, and only then does the worker start, because the worker
        /// looks devices up by address.
        /// </summary>
        public void Start()
        {
            _playbackCountInfo = GetPlaybackCountInfo();
            if (_playbackCountInfo.Count == 0)
            {
                // No playback steps means no data, so the slider is hidden and nothing else is
                // loaded.
                _host.SetPlaybackSliderVisible(Visibility.Hidden);
                return;
            }
            _host.SetPlaybackSliderVisible(Visibility.Visible);
            // The range is zero-based, e.g. 10 steps give positions 0 to 9.
            _host.SetPlaybackSliderRange(_playbackCountInfo.Count - 1);
            JoinBgnRecord bgnItem = GetBeginPosJoinRecord(_playbackCountInfo.MinITY);
            _host.SetPlaybackCurrPosTime(bgnItem.SampleTime);
            App.DbgContext.CurrentSampleTime = bgnItem.SampleTime;
            App.DbgContext.BgnSampleTime = bgnItem.SampleTime;
            using (OleDbConnection conn = new OleDbConnection(_databaseFilePath))
            {
                conn.Open();
                _devices = GetDevices(conn);
                _tableColPosVsParamIndexMap = GetTableColsInfo(conn);
                conn.Close();
            }

            // If either load returned null, playback ends here, with the slider already shown and
            // positioned.
            if (_devices == null || _tableColPosVsParamIndexMap == null)
            {
                return;
            }

            PlaybackDevInfo();
            PlaybackDevData();
        }

        /// <summary>
        /// Signals the worker to end and resets the slider, the shared sample times and the keys.
        /// It does not wait for the thread, so a step already running can still complete.
        /// </summary>
        public void Stop()
        {
            _hasPlaybackStopped = true;
            // Wakes a worker blocked in a pause, so it can see the stop flag and leave its loop.
            _continueEvt.Set();
            _isPausing = false;
            _host.SetPlaybackSliderRange(0);
            _host.ClearPlaybackCurrPosTime();
            _host.SetPlaybackSliderVisible(Visibility.Collapsed);
            _playbackCountInfo.Count = 0;
            _playbackCountInfo.MaxITY = 0;
            _playbackCountInfo.MinITY = 0;
            App.DbgContext.CurrentSampleTime = DateTime.Now;
            App.DbgContext.BgnSampleTime = App.DbgContext.CurrentSampleTime;
            App.DbgContext.PlaybackDatabaseConnection = null;
            DebuggerContext.Key1 = 0;
            DebuggerContext.Key2 = 0;
        }

        /// <summary>
        /// Maps a slider position to an ITY and moves the read cursor to the first matching record,
        /// e.g. MinITY 1000, position 3 and interval 10 give ITY 1030.
        /// </summary>
        public DateTime? SetPlaybackBeginPos(int tableITY)
        {
            int parseITYSNum = _playbackCountInfo.MinITY + tableITY * AppConfig.CurveDBSampleInterval;
            JoinBgnRecord bgnJoinRecord = GetBeginPosJoinRecord(parseITYSNum);
            // Id 0 means no record was found; the cursor is then left unchanged, and the returned
            // time is DateTime.MinValue.
            if (bgnJoinRecord.Id != 0)
            {
                // Taken with the same lock as the worker, so the new Id is not lost to the
                // worker's advance.
                lock (_fetchedRecordIdLock)
                {
                    _fetchedRecordId = bgnJoinRecord.Id;
                }
            }
            return bgnJoinRecord.SampleTime;
        }

        /// <summary>
        /// Clears the pause flag before setting the event, so the released worker does not wait
        /// again on its next iteration.
        /// </summary>
        public void Continue()
        {
            _isPausing = false;
            _continueEvt.Set();
        }

        /// <summary>
        /// Only sets the flag; the worker blocks on _continueEvt at the start of its next
        /// iteration.
        /// </summary>
        public void Pause()
        {
            _isPausing = true;
        }
    }
}
