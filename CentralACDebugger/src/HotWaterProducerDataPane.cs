/*
 * Keeps a display table of hydro-box devices, with one row per device and one column per displayed
 * parameter. UpdatePane sets the pane and protocol metadata and rebuilds the columns from the
 * pane's display items. This must happen before devices are added, because rebuilding also clears
 * every row. Each added device gets a data row and a matching row in a second table. Both rows are
 * found through the device address for later updates, disconnect resets and removal. Bit-field
 * columns also record a display text for their true state in a static list, so it is shared by
 * every pane instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using InterfaceLib;
using System.Data;

namespace CentralACDebugger
{
    /// <summary>
    /// Describes one display column. The name is the DataTable column name, and Meta is null for
    /// the address column.
    /// </summary>
    public struct HWPColumnInfo
    {
        public int DisplayIndex { get; set; }

        public string Name { get; set; }

        public ParamItemMeta Meta { get; set; }
    }

    class HotWaterProducerDataPane
    {
        private DataTable _dataTable = new DataTable("RawDataTable");
        public DataTable DataSource
        {
            get { return _dataTable;}
        }
        private DataTable _devNOTable = new DataTable("DevNOTable");
        public DataTable DevNOTable
        {
            get { return _devNOTable; }
        }

        private HashSet<int> _devices = new HashSet<int>();

        /// <summary>
        /// Maps a device address to its data row and its DevNOTable row, so updates and removal can
        /// find both rows without searching.
        /// </summary>
        private Dictionary<int, Tuple<DataRow, DataRow>> _hwpToRowMap = 
            new Dictionary<int, Tuple<DataRow, DataRow>>();

        public Dictionary<int, Tuple<DataRow,DataRow>> HWPToRowMap
        {
            get { return _hwpToRowMap; }
        }

        private SortedDictionary<int, Device> _devicesMap = new SortedDictionary<int, Device>();
        public SortedDictionary<int, Device> DevicesMap
        {
            get { return _devicesMap; }
        }

        /// <summary>
        /// Keyed by the display item value, which packs a device byte in its high byte and a value
        /// byte in its low byte.
        /// </summary>
        private Dictionary<int, HWPColumnInfo> _columnMap = new Dictionary<int, HWPColumnInfo>();
        public Dictionary<int, HWPColumnInfo> ColumnMap
        {
            get { return _columnMap; }
        }

        private Dictionary<string, string> _columnTips = new Dictionary<string, string>();
        public Dictionary<string, string> ColumnTips
        {
            get { return _columnTips; }
        }

        /// <summary>
        /// Display selections by group address. Set from outside and cleared on reset, but not read
        /// anywhere in this class.
        /// </summary>
        private Dictionary<int, HashSet<int>> _displayHWP = new Dictionary<int, HashSet<int>>();
        public Dictionary<int, HashSet<int>> DisplayHWP
        {
            get { return _displayHWP; } 
            set { _displayHWP = value; }
        }

        public MidDataPaneMeta PaneInfo { set; get; }

        public ProtocolMeta ProtMeta { set; get; }

        /// <summary>
        /// Clears rows before constraints and columns, and also empties the static bool-parameter
        /// list that other panes share.
        /// </summary>
        protected void ResetDataTable()
        {
            _hwpToRowMap.Clear();
            _devices.Clear();
            _devicesMap.Clear();
            _columnMap.Clear();
            _columnTips.Clear();
            _dataTable.Rows.Clear();
            _dataTable.Constraints.Clear();
            _dataTable.Columns.Clear();

            _boolParamTrueList.Clear();
            _devNOTable.Rows.Clear();
            _devNOTable.Constraints.Clear();
            _devNOTable.Columns.Clear();

            _displayHWP.Clear();
        }

        /// <summary>
        /// Only removes rows and map entries, then adds the devices again. The columns are not
        /// rebuilt here.
        /// </summary>
        public void ResetDataTable(List<Device> devs)
        {
            ResetDataTable();
            AddDevices(devs);
        }

        public void SetDispHWP(int gAddr, HashSet<int> idus)
        {
            _displayHWP[gAddr] = idus;
        }

        /// <summary>
        /// Requires PaneInfo and ProtMeta to be set, as UpdatePane does before calling it.
        /// </summary>
        protected void CreateDataTable()
        {
            ResetDataTable();
            Dictionary<int, int>.Enumerator enm = PaneInfo.DispItems.GetEnumerator();
            int columnIndex = -1;

            // With display items present, column 0 is the integer "Ipp" address column.
            // SetDisconnectedDevUIContent relies on this when it skips column 0.
            if (PaneInfo.DispItems.Count != 0)
            {
                columnIndex++;
                DataColumn dc2 = new DataColumn();
                dc2.DataType = typeof(int);
                dc2.ColumnName = "Ipp";
                dc2.ReadOnly = false;
                dc2.Unique = false;
                _dataTable.Columns.Add(dc2);
                _columnMap.Add(enm.Current.Value, new HWPColumnInfo { DisplayIndex = columnIndex, Meta = null, Name = string.Empty });
                _columnTips.Add("Ipp", "Ipp");
            }
            
            while (enm.MoveNext())
            {
                columnIndex++;
                // Splits the item value into bytes. For example, 0x0312 gives device byte 3 and
                // value byte 0x12 = 18, and for bit items the bit name index is 18 % 8 = 2.
                byte dev = (byte)(enm.Current.Value >> 8);
                byte val = (byte)(enm.Current.Value & 0xff);
                ParamItemMeta itemMeta = ProtMeta.GetParamItemMeta(dev, val);

                if (itemMeta != null)
                {
                    string name;
                    if (itemMeta.IsBits)
                    {
                        name = itemMeta.ValueFields[0][val % 8];
                    }
                    else
                    {
                        name = itemMeta.Name;
                    }

                    DataColumn dc1 = new DataColumn();
                    // Plain numeric items get a Double column. Bit and enum items show text, so
                    // they get a String column.
                    if (!itemMeta.IsBits && !itemMeta.IsEnum)
                    {
                        dc1.DataType = typeof(Double);
                    }
                    else
                    {
                        dc1.DataType = typeof(String);
                    }
                    dc1.ColumnName = name;
                    dc1.ReadOnly = false;
                    dc1.Unique = false;

                    // When two items give the same column name, only the first gets a column and a
                    // map entry. Later items with that name are never displayed.
                    if (!_dataTable.Columns.Contains(dc1.ColumnName))
                    {
                        _dataTable.Columns.Add(dc1);
                        // columnIndex counts every display item, including skipped ones. Minus one
                        // for the address column, this makes DisplayIndex the item's zero-based
                        // position.
                        HWPColumnInfo hci = new HWPColumnInfo { DisplayIndex = columnIndex - 1, Meta = itemMeta, Name = name };
                        _columnMap.Add(enm.Current.Value, hci);
                        string dbName = itemMeta.GetDBParamName(val);
                        _columnTips.Add(name, AppResourcesDic.TryFindTip(dbName));
                        if (itemMeta.IsBits)
                        {
                            AddToBoolParamTrueList(dc1.ColumnName, itemMeta.GetBoolDispContent((ushort)enm.Current.Value, true));
                        }
                    }
                }
            }

            // DevNOTable holds a single unique column that stores each device's address-to-rows
            // map entry.
            DataColumn dc = new DataColumn();
            dc.DataType = typeof(KeyValuePair<int, Tuple<DataRow, DataRow>>);
            dc.ColumnName = "Addr";
            dc.ReadOnly = false;
            dc.Unique = true;
            _devNOTable.Columns.Add(dc);
        }

        public void AddDevices(List<Device> devs)
        {
            foreach (Device dev in devs)
            {
                AddDevice(dev);
            }
        }

        /// <summary>
        /// A row is added only for a device that is not yet shown, whose address is in the pane's
        /// DevAddrs, and whose display name contains one of the two names below.
        /// </summary>
        public void AddDevice(Device devData)
        {
            if (!_devices.Contains((int)devData.DevInfo.IpAddress) && PaneInfo != null 
                && PaneInfo.DevAddrs.Contains((int)devData.DevInfo.IpAddress))
            {
                if (devData.DispName.Contains("Hydro box") || devData.DispName.Contains("发生器"))
                {
                    DataRow dr = _dataTable.NewRow();
                    if (_dataTable.Columns.Contains("Ipp"))
                    {
                        dr["Ipp"] = devData.DevInfo.IpAddress;
                    }
                    Dictionary<int, int>.Enumerator enm = PaneInfo.DispItems.GetEnumerator();

                    // Items missing from the column map are skipped. Any other failure silently discards
                    // the whole row. The device is then not recorded and can be added again later.
                    try
                    {
                        while (enm.MoveNext())
                        {
                            int val = enm.Current.Value;
                            HWPColumnInfo hci;
                            if (!_columnMap.TryGetValue(val, out hci) || hci.Meta == null)
                            {
                                continue;
                            }
                            ParamItemMeta pim = hci.Meta;
                            String name = hci.Name;
                            string content = UIUtilHelper.GetParamDispContent(devData, (ushort)val);
                            if (pim.IsBits || pim.IsEnum)
                            {
                                content = UIUtilHelper.GetParamDispContent(devData, (ushort)val);
                                dr[name] = content;
                            }
                            else
                            {
                                dr[name] = devData.GetDoubleValue((ushort)val);
                            }
                        }
                        _dataTable.Rows.Add(dr);
                        _devices.Add((int)devData.DevInfo.IpAddress);

                        // The second row stores the map entry just written, found again by
                        // address, as its unique "Addr" value.
                        DataRow dr1 = _devNOTable.NewRow();
                        _hwpToRowMap[(int)devData.DevInfo.IpAddress] = new Tuple<DataRow, DataRow>(dr, dr1);
                        dr1["Addr"] = _hwpToRowMap.First(e => { return e.Key == devData.DevInfo.IpAddress; });
                        _devNOTable.Rows.Add(dr1);
                        _devicesMap.Add((int)devData.DevInfo.IpAddress, devData);
                    }
                    catch { }
                }
            }
        }

        public string GetColumnTip(string colName)
        {
            if (_columnTips.ContainsKey(colName))
            {
                return _columnTips[colName];
            }
            return null;
        }

        /// <summary>
        /// Acts only on devices recorded as shown, and removes both rows together with all map
        /// entries.
        /// </summary>
        public void RemoveDevice(Device devData)
        {
            if (_devices.Contains((int)devData.DevInfo.IpAddress))
            {
                if (_hwpToRowMap.ContainsKey((int)devData.DevInfo.IpAddress))
                {
                    var drs = _hwpToRowMap[(int)devData.DevInfo.IpAddress];
                    _dataTable.Rows.Remove(drs.Item1);
                    _devNOTable.Rows.Remove(drs.Item2);
                    _devicesMap.Remove((int)devData.DevInfo.IpAddress);
                    _hwpToRowMap.Remove((int)devData.DevInfo.IpAddress);
                }
                _devices.Remove((int)devData.DevInfo.IpAddress);
            }
        }

        /// <summary>
        /// Keeps the rows but clears every column after the first: Double columns are set to 0 and
        /// all other columns to "--".
        /// </summary>
        public void SetDisconnectedDevUIContent(Device devData)
        {
            if (_devices.Contains((int)devData.DevInfo.IpAddress))
            {
                if (_hwpToRowMap.ContainsKey((int)devData.DevInfo.IpAddress))
                {
                    var drs = _hwpToRowMap[(int)devData.DevInfo.IpAddress];
                    DataRow dr = drs.Item1;

                    if (dr != null && dr.ItemArray.Length > 1)
                    {
                        for (int i = 1; i < dr.ItemArray.Length; i++)
                        {
                            if (_dataTable.Columns[i].DataType == typeof(double))
                            {
                                dr[i] = 0;
                            }
                            else
                            {
                                dr[i] = "--";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works from the row map alone, so it also clears an address whose rows exist even if the
        /// device set has no record of it.
        /// </summary>
        public void RemoveDevice(int devAddr)
        {
            if (_hwpToRowMap.ContainsKey(devAddr))
            {
                Tuple<DataRow, DataRow> drs = _hwpToRowMap[devAddr];
                _hwpToRowMap.Remove(devAddr);
                _devices.Remove(devAddr);
                _devicesMap.Remove(devAddr);

                if (drs != null)
                {
                    _dataTable.Rows.Remove(drs.Item1);
                    _devNOTable.Rows.Remove(drs.Item2);
                }
            }
        }

        /// <summary>
        /// Writes the formatted display value only when the device, its row and the item's column
        /// are all known. Otherwise the update is ignored.
        /// </summary>
        public void UpdateItem<T>(int devAddr, int itemIndex, T value, DateTime sampleTime)
            where T : IConvertible
        {
            if (_hwpToRowMap.ContainsKey(devAddr))
            {
                DataRow dr = _hwpToRowMap[devAddr].Item1;
                if (dr != null && _columnMap.ContainsKey(itemIndex))
                {
                    if (_devicesMap.ContainsKey(devAddr))
                    {
                        Device dev = _devicesMap[devAddr];
                        dr[_columnMap[itemIndex].Name] = UIUtilHelper.GetParamDispContent<T>(devAddr, (ushort)itemIndex, value, dev);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the generic overload, this does not check the column map, so itemIndex must
        /// already have a column.
        /// </summary>
        public void UpdateItem(int devAddr, int itemIndex, String value)
        {
            if (_hwpToRowMap.ContainsKey(devAddr))
            {
                DataRow dr = _hwpToRowMap[devAddr].Item1;
                if (dr != null)
                {
                    dr[_columnMap[itemIndex].Name] = value;
                }
            }
        }

        /// <summary>
        /// A null pane clears both the protocol metadata and the tables. Otherwise the columns are
        /// rebuilt, which removes all device rows, so devices must be added again.
        /// </summary>
        public void UpdatePane(MidDataPaneMeta paneInfo)
        {
            PaneInfo = paneInfo;
            if (PaneInfo != null)
            {
                ProtMeta = ProtocolMetas.GetProtocolMeta(PaneInfo.MetaKey);
                CreateDataTable();
            }
            else
            {
                ProtMeta = null;
                ResetDataTable();
            }
        }

        /// <summary>
        /// Removes at most one device: the first inactive one, in address order, whose project
        /// number equals projNO.
        /// </summary>
        public void RemoveIdleDevWithSameProjNO(int projNO)
        {
            Device dev = DevicesMap.Values.FirstOrDefault(e => { return e.GetDoubleValue((ushort)ACPreGrp1ValDefs.ProjectNO) == projNO
                                                                        && e.IsActive == false; });
            if (dev != null)
            {
                RemoveDevice(dev);
            }
        }

        /// <summary>
        /// Static, so column header texts from every pane share one map from true-state text to
        /// header, and any pane's reset clears all of it.
        /// </summary>
        private static ListDictionary _boolParamTrueList = new ListDictionary();

        public static bool IsBoolParam(string headerName)
        {
            if (_boolParamTrueList.Contains(headerName))
            {
                return true;
            }
            return false;
        }

        public static string GetBoolParamCellDispContent(string headerName)
        {
            if (_boolParamTrueList.Contains(headerName))
            {
                return (string)_boolParamTrueList[headerName];
            }
            return string.Empty;
        }

        /// <summary>
        /// ListDictionary.Add throws on a header name that is already in the map.
        /// </summary>
        protected void AddToBoolParamTrueList(string key, string dispName)
        {
            _boolParamTrueList.Add(key, dispName);
        }
    }
}
