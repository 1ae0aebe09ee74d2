/*
 * Builds and maintains a grid of per-device readings for one display pane. It keeps a DataTable
 * with one column per display item and one row per device, plus a companion table whose single
 * Addr column holds each device's address-to-rows entry. UpdatePane loads the pane and protocol
 * metadata and rebuilds the columns through CreateDataTable; only after that do AddDevice calls
 * produce filled rows, and UpdateItem then rewrites single cells. The add and remove methods keep
 * _devices, _iduToRowMap and _devicesMap in step, all keyed by the device's IpAddress value. The
 * true-state text for bit columns sits in a static list shared by every instance, so resetting any
 * pane clears it for all.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using InterfaceLib;

namespace CentralACDebugger
{
	public class BottomMidDataPane
	{
		#region variables

		/// <summary>
		/// Grid shown by the pane: an Ipp column first, then one column per resolvable display
		/// item, and one row per added device.
		/// </summary>
		private DataTable _dataTable = new DataTable("WTDataTable");
		private DataTable _devNOTable = new DataTable("DevNOTable");

		private HashSet<int> _devices = new HashSet<int>();
		/// <summary>
		/// Maps a device address to its grid row and its companion Addr row, so both can be removed
		/// together.
		/// </summary>
		private Dictionary<int, Tuple<DataRow, DataRow>> _iduToRowMap = new Dictionary<int, Tuple<DataRow, DataRow>>();
		private SortedDictionary<int, Device> _devicesMap = new SortedDictionary<int, Device>();

		/// <summary>
		/// Keyed by the 16-bit display item value, with the page in the high byte and the offset in
		/// the low byte; only items that got a column are present, so this map decides which items
		/// are written.
		/// </summary>
		private Dictionary<int, ColumnInfo> _columnMap = new Dictionary<int, ColumnInfo>();
		private Dictionary<string, string> _columnTips = new Dictionary<string, string>();

		/// <summary>
		/// Static, and so shared by all instances: maps each bit column's name to its true-state
		/// display text, and is rebuilt on every CreateDataTable.
		/// </summary>
		private static ListDictionary _boolParamTrueList = new ListDictionary();

		/// <summary>
		/// Per-gAddr sets filled by SetDispIDUs and cleared along with everything else on reset.
		/// </summary>
		private Dictionary<int, HashSet<int>> _dispIdus = new Dictionary<int, HashSet<int>>();

		#endregion

		#region properties

		public MidDataPaneMeta PaneInfo { get; set; }

		public ProtocolMeta ProtMeta { get; set; }

		public DataTable DataSource 
		{
			get
			{
				return _dataTable;
			}
		}

		public DataTable DevNOTable 
		{
			get
			{
				return _devNOTable;
			}
		}

		public Dictionary<int, Tuple<DataRow, DataRow>> IduToRowMap
		{
			get
			{
				return _iduToRowMap;
			}
		}

		public SortedDictionary<int, Device> DevicesMap
		{
			get
			{
				return _devicesMap;
			}
		}

		public Dictionary<int, ColumnInfo> ColumnMap
		{
			get
			{
				return _columnMap;
			}
		}

		public Dictionary<string, string> ColumnTips
		{
			get
			{
				return _columnTips;
			}
		}

		public Dictionary<int, HashSet<int>> DispIDUs
		{
			get
			{
				return _dispIdus;
			}
			set
			{
				// Replaces the whole dictionary, so later resets clear the new instance, not the
				// one held before.
				_dispIdus = value;
			}
		}

		#endregion

		#region functions

		/// <summary>
		/// Empties every map and both tables, including their columns, so nothing exists until
		/// CreateDataTable runs again.
		/// </summary>
		protected void ResetDataTable()
		{
			_iduToRowMap.Clear();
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

			_dispIdus.Clear();
		}

		public void ResetDataTable(List<Device> devs)
		{
			ResetDataTable();

			AddDevices(devs);
		}

		public void SetDispIDUs(int gAddr, HashSet<int> idus)
		{
			_dispIdus[gAddr] = idus;
		}

		protected void CreateDataTable()
		{
			ResetDataTable();

			// The enumerator is read once before its first MoveNext to key the Ipp entry, then
			// advanced through every display item below.
			Dictionary<int, int>.Enumerator itemsEnumerator = PaneInfo.DispItems.GetEnumerator();

			int dispIndex = -1;
			// The Ipp column is added only when the pane has items, and always as column 0, which
			// SetDisconnectedDevUIContent relies on.
			if(PaneInfo.DispItems.Count > 0)
			{
				dispIndex++;

                DataColumn ippColumn = new DataColumn();
                ippColumn.DataType = typeof(int);
                ippColumn.ColumnName = "Ipp";
                ippColumn.ReadOnly = false;
                ippColumn.Unique = false;
                _dataTable.Columns.Add(ippColumn);
                ColumnInfo ci = new ColumnInfo() { DispIndex = dispIndex, Meta = null, Name = String.Empty };
                _columnMap.Add(itemsEnumerator.Current.Value, ci);
                _columnTips.Add("Ipp", "Ipp");

			}

			while(itemsEnumerator.MoveNext())
			{
				// dispIndex advances even for items skipped below, so DispIndex values can have
				// gaps; since each column stores dispIndex - 1, the first item after Ipp gets
				// DispIndex 0.
				dispIndex++;

				// Example: item 0x0312 splits into page 3 and offset 0x12 (18).
				byte page = (byte)(itemsEnumerator.Current.Value >> 8);
				byte offset = (byte)(itemsEnumerator.Current.Value & 0xFF);

				ParamItemMeta paramMeta = ProtMeta.GetParamItemMeta(page, offset);

				if(paramMeta == null)
				{
					continue;
				}

				string name;

				if(paramMeta.IsBits)
				{
					// A bit item is named after one bit label: offset 18 gives index 2 of the
					// first value-field list.
					int index = offset % 8;
					name = paramMeta.ValueFields[0][index];
				}
				else
				{
					name = paramMeta.Name;
				}

				DataColumn paraDataColumn = new DataColumn();
				
				// Bit and enum columns hold display text; all others hold doubles.
				if(paramMeta.IsBits || paramMeta.IsEnum)
				{
					paraDataColumn.DataType = System.Type.GetType("System.String");
				}
				else
				{
					paraDataColumn.DataType = System.Type.GetType("System.Double");
				}

				paraDataColumn.ColumnName = name;
				paraDataColumn.ReadOnly = false;
				paraDataColumn.Unique = false;

				// A later item that resolves to an existing column name is dropped without a
				// column-map entry, so AddDevice and UpdateItem ignore it.
				if(_dataTable.Columns.Contains(paraDataColumn.ColumnName))
				{
					continue;
				}

				_dataTable.Columns.Add(paraDataColumn);
				ColumnInfo ci = new ColumnInfo() { DispIndex = dispIndex - 1, Meta = paramMeta, Name = name };
				_columnMap.Add(itemsEnumerator.Current.Value, ci);
				string paraName = paramMeta.GetDBParamName(offset);
				_columnTips.Add(name, AppResourcesDic.TryFindTip(paraName));

				if(paramMeta.IsBits)
				{
					// Records the text shown for the true state, so callers can recognise bool
					// columns by header name.
					AddToBoolParamTrueList(paraDataColumn.ColumnName, paramMeta.GetBoolDispContent((ushort)itemsEnumerator.Current.Value, true));
				}
			}

			// The unique Addr column stores the whole map entry, pairing the address with both of
			// its rows.
			DataColumn keyValueColumn = new DataColumn();
            keyValueColumn.DataType = typeof(KeyValuePair<int, Tuple<DataRow, DataRow>>);
			keyValueColumn.ColumnName = "Addr";
			keyValueColumn.ReadOnly = false;
			keyValueColumn.Unique = true;
			_devNOTable.Columns.Add(keyValueColumn);
		}

		public void AddDevices(List<Device> devs)
		{
            List<Device>.Enumerator e = devs.GetEnumerator();
            while (e.MoveNext())
            {
                AddDevice(e.Current);
            }
		}

        /// <summary>
        /// 給底部面板的矩阵添加新數據
        /// </summary>
        /// <param name="devData"></param>
		public void AddDevice(Device devData)
		{
			// A device whose address is already present is ignored, so repeated adds do not
			// duplicate rows.
			if(_devices.Contains(devData.DevInfo.IpAddress))
			{
				return;
			}

			if(PaneInfo == null)
			{
				return;
			}

			if(PaneInfo.DevAddrs.Contains(devData.DevInfo.IpAddress))
			{

				// Only devices whose display name contains one of the two marker strings get a
				// row; any other device is skipped without notice.
				if(devData.DispName.Contains("IDU") ||
					devData.DispName.Contains("内机"))
				{
					DataRow rowData = _dataTable.NewRow();
                    if (_dataTable.Columns.Contains("Ipp"))
                    {
                        rowData["Ipp"] = devData.DevInfo.IpAddress;
                    }

					Dictionary<int, int>.Enumerator itemsEnumerator = PaneInfo.DispItems.GetEnumerator();
					// Items without a column-map entry are skipped. If a cell write throws, the
					// exception is swallowed and the device is not added at all.
					try
					{
						while (itemsEnumerator.MoveNext())
						{
						    int itemIndex = itemsEnumerator.Current.Value;

							ColumnInfo ci;
							if (!_columnMap.TryGetValue(itemIndex, out ci))
							{
								continue;
							}

                            ParamItemMeta paraMeta = ci.Meta;
							string paraName = ci.Name;
							string dispContent = UIUtilHelper.GetParamDispContent(devData, (ushort)itemIndex);
					
							// Column types set in CreateDataTable decide the write: display text
							// for bit and enum items, GetDoubleValue for the rest.
							if(paraMeta.IsBits || paraMeta.IsEnum)
							{
							    dispContent = UIUtilHelper.GetParamDispContent(devData, (ushort)itemIndex);
								rowData[paraName] = dispContent;
							}
							else
							{
                                rowData[paraName] = devData.GetDoubleValue((ushort)itemIndex);
							}

						}

						// The row joins the grid first; the address is then recorded in _devices,
						// _iduToRowMap and _devicesMap.
						_dataTable.Rows.Add(rowData);
						_devices.Add(devData.DevInfo.IpAddress);
						DataRow keyValueRow = _devNOTable.NewRow();
						_iduToRowMap[devData.DevInfo.IpAddress] = new Tuple<DataRow, DataRow>(rowData, keyValueRow);

                        // Reads the just-stored entry back so the Addr cell holds the full
                        // KeyValuePair rather than only the tuple.
                        keyValueRow["Addr"] = _iduToRowMap.First(e => e.Key == devData.DevInfo.IpAddress);
						_devNOTable.Rows.Add(keyValueRow);
						_devicesMap.Add(devData.DevInfo.IpAddress, devData);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Returns null for a column that has no tip entry.
		/// </summary>
		public string GetColumnTip(string colName)
		{
			if(_columnTips.ContainsKey(colName))
			{
				return _columnTips[colName];
			}

			return null;
		}

		/// <summary>
		/// Rows and map entries are removed only if the address is in _iduToRowMap, while the
		/// address always leaves _devices if it was there.
		/// </summary>
		public void RemoveDevice(Device devData)
		{
			if(_devices.Contains(devData.DevInfo.IpAddress))
			{
				if(_iduToRowMap.ContainsKey(devData.DevInfo.IpAddress))
				{
					Tuple<DataRow, DataRow> tupleObj = _iduToRowMap[devData.DevInfo.IpAddress];

					_dataTable.Rows.Remove(tupleObj.Item1);
					_devNOTable.Rows.Remove(tupleObj.Item2);
					_devicesMap.Remove(devData.DevInfo.IpAddress);
					_iduToRowMap.Remove(devData.DevInfo.IpAddress);
				}

				_devices.Remove(devData.DevInfo.IpAddress);
			}
		}

        public void SetDisconnectedDevUIContent(Device devData)
        {
            if (_devices.Contains(devData.DevInfo.IpAddress) && _iduToRowMap.ContainsKey(devData.DevInfo.IpAddress))
            {
                Tuple<DataRow, DataRow> tupleObj = _iduToRowMap[devData.DevInfo.IpAddress];
                DataRow itemDataRow = tupleObj.Item1;
                if (itemDataRow != null && itemDataRow.ItemArray.Length > 1)
                {
                    // Starts at 1 so column 0, the Ipp column, keeps showing the address; double
                    // columns are set to 0 and text columns to "--".
                    for (int i = 1; i < itemDataRow.ItemArray.Length; i++)
                    {
                        if (_dataTable.Columns[i].DataType == typeof(double))
                        {
                            itemDataRow[i] = 0;
                        }
                        else
                        {
                            itemDataRow[i] = "--";
                        }
                    }
                }
            }          
        }

		/// <summary>
		/// Works from the address alone and removes both rows and all three address records.
		/// </summary>
		public void RemoveDevice(int devAddr)
		{
			if(_iduToRowMap.ContainsKey(devAddr))
			{
				Tuple<DataRow, DataRow> tuple = _iduToRowMap[devAddr];
				DataRow row = tuple.Item1;

				_iduToRowMap.Remove(devAddr);
				_devices.Remove(devAddr);
				_devicesMap.Remove(devAddr);

				if(tuple != null)
				{
					_dataTable.Rows.Remove(tuple.Item1);
					_devNOTable.Rows.Remove(tuple.Item2);
				}
			}
		}

		/// <summary>
		/// Does nothing if the address, the item's column or the stored device is unknown;
		/// otherwise the cell gets the helper's display text for value, formatted with the stored
		/// device.
		/// </summary>
		public void UpdateItem<T>(int devAddr, int itemIndex, T value, DateTime sampleTime) where T : IConvertible
		{
            if (_iduToRowMap.ContainsKey(devAddr))
            {
                DataRow row = _iduToRowMap[devAddr].Item1;

                if (row != null)
                {
                    if (_columnMap.ContainsKey(itemIndex))
                    {
                        if (_devicesMap.ContainsKey(devAddr))
                        {
                            Device dev = _devicesMap[devAddr];
                            row[_columnMap[itemIndex].Name] = UIUtilHelper.GetParamDispContent(devAddr, (ushort)itemIndex, value, dev);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Nothing happens for an unknown address, and itemIndex must have a column, because an
		/// item missing from the column map throws KeyNotFoundException.
		/// </summary>
		public void UpdateItem(int devAddr, int itemIndex, string value)
		{
            if (_iduToRowMap.ContainsKey(devAddr))
            {
                DataRow row = _iduToRowMap[devAddr].Item1;

                if (row != null)
                {
                    row[_columnMap[itemIndex].Name] = value;
                }
            }
		}

		/// <summary>
		/// A non-null pane rebuilds all columns and drops every existing row; null clears
		/// everything and sets ProtMeta to null, after which AddDevice ignores all devices.
		/// </summary>
		public void UpdatePane(MidDataPaneMeta paneInfo)
		{
			PaneInfo = paneInfo;
			if(PaneInfo != null)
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
        /// Removes only the first inactive device, in ascending address order, whose item 4112
        /// value equals projNO.
        /// </summary>
        public void RemoveIdleDevWithSameProjNO(int projNO)
        {
            Device idleDevWithSameProNO = DevicesMap.Values.FirstOrDefault(new Func<Device, bool>(e => { return e.GetDoubleValue(4112) == projNO && e.IsActive == false; }));
            if (idleDevWithSameProNO != null)
            {
                RemoveDevice(idleDevWithSameProNO);
            }
        }

		/// <summary>
		/// Static, so it answers from whichever pane last built its columns.
		/// </summary>
		public static bool IsBoolParam(string headerName)
		{
			if(_boolParamTrueList.Contains(headerName))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the true-state text for a bit column, or an empty string for any other header.
		/// </summary>
		public static string GetBoolParamCellDispContent(string headerName)
		{
			if(_boolParamTrueList.Contains(headerName))
			{
				return (string)_boolParamTrueList[headerName];
			}

			return string.Empty;
		}

		/// <summary>
		/// ListDictionary.Add throws on a key already present; ResetDataTable clears the list
		/// before each rebuild.
		/// </summary>
		protected void AddToBoolParamTrueList(string key, string dispName)
		{
			_boolParamTrueList.Add(key, dispName);
		}

		#endregion
	}
}
