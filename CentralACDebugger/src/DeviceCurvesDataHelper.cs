/*
 * Loads stored curve data for the devices of the current group over a time range and passes it to
 * an IFillCurveData sink. LoadCurveData resolves each requested column to its device and then to
 * that device's tables. This gives a map keyed by table name and combined group/device address.
 * LoadCurveDataInternal reads the join table for the range. For each table key, LoadDevTable finds
 * the real database column names through ZTableColsInfo. It then reads the joined rows as an
 * identity plus a list of numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WpfPelriDex;
using System.Data.OleDb;
using System.Data;
using InterfaceLib;
using System.Windows.Threading;

namespace CentralACDebugger
{
    /// <summary>
    /// All queries run on the connection the public methods open from ConnectionString, so that
    /// property must be set first.
    /// </summary>
    public class DeviceCurvesDataHelper : ILoadCurveData
    {
        /// <summary>
        /// Finds the ordinal of a parameter column within a named table. Both the parameter index
        /// and the table name are filled in with string formatting.
        /// </summary>
        protected string _selectCurveColSql = "SELECT ColIndex FROM ZTableColsInfo WHERE ParamIndex IN ({0}) AND Name IN ('{1}')";
        /// <summary>
        /// Reads a single row only so the reader can report the table's column names by ordinal.
        /// </summary>
        protected string _selectColNameSql = "SELECT TOP 1 * FROM {0}";

        public string ConnectionString
        {
            set;
            get;
        }

        /// <summary>
        /// Returns the join records, as identity and sample time pairs, that DatabaseAidTableHelper
        /// finds for the range, in the order the reader gives them.
        /// </summary>
        protected List<JoinTableRecord> LoadJoinTable(OleDbConnection conn, DateTime bgnSampleTime, DateTime endSampleTime)
        {
            OleDbDataReader joinTableReader = DatabaseAidTableHelper.GetJoinTableDataReaderByTime(conn, bgnSampleTime, endSampleTime);
            List<JoinTableRecord> joinTable = new List<JoinTableRecord>();
            while (joinTableReader.Read())
            {
                joinTable.Add(new JoinTableRecord { TableITY = joinTableReader.GetInt32(0), SampleTime = joinTableReader.GetDateTime(1) });
            }
            joinTableReader.Close();

            return joinTable;
        }

        /// <summary>
        /// For each requested column, looks up its ordinal in ZTableColsInfo and turns it into
        /// "table.[name]" using the column names of that table. Columns with no match are skipped.
        /// It then reads up to 12000 joined rows for one device address in the range. Each row
        /// becomes the TableITY plus the converted values in select order.
        /// </summary>
        protected List<Tuple<Int32, List<Double>>> LoadDevTable(OleDbConnection conn, Tuple<String, Int32> tableSelCondition, 
                                                                List<CurveItemIndexInfo> columns, 
                                                                DateTime bgnSampleTime, DateTime endSampleTime)
        {
            List<Tuple<int, List<Double>>> devTable = new List<Tuple<int, List<Double>>>();
            StringBuilder colName = new StringBuilder();
            String tableName = tableSelCondition.Item1;
            Int32 groupAddr = tableSelCondition.Item2;

            using (OleDbCommand selCurveColCmd = new OleDbCommand())
            {
                foreach (CurveItemIndexInfo col in columns)
                {
                    // Single quotes in the table name are doubled before it goes inside the quoted
                    // IN list. The parameter index is written in as it is.
                    string sqlString = string.Format(_selectCurveColSql, col.Index, (tableName ?? string.Empty).Replace("'", "''"));
                    selCurveColCmd.CommandType = CommandType.Text;
                    selCurveColCmd.CommandText = sqlString;
                    selCurveColCmd.Connection = conn;
                    if (conn != null)
                    {
                        try
                        {
                            OleDbDataReader rd1 = selCurveColCmd.ExecuteReader();
                            if (rd1.HasRows)
                            {
                                Int32 colIndex = 0;
                                // If several rows match, the ordinal from the last row read is the
                                // one used.
                                while(rd1.Read())
                                {
                                    colIndex = rd1.GetInt32(0);
                                }
                                rd1.Close();

                                // Here the table name is inserted without quoting, as a table
                                // identifier.
                                string selColNameString = string.Format(_selectColNameSql, tableName);
                                selCurveColCmd.CommandType = CommandType.Text;
                                selCurveColCmd.CommandText = selColNameString;
                                selCurveColCmd.Connection = conn;
                                if (conn != null)
                                {
                                    try
                                    {
                                        OleDbDataReader rd2 = selCurveColCmd.ExecuteReader();
                                        if (rd2.HasRows)
                                        {
                                            while (rd2.Read())
                                            {
                                                // The ordinal found above picks the database column
                                                // name from the one-row result, and that name is
                                                // bracketed in case it holds spaces or symbols.
                                                string sqlString1 = rd2.GetName(colIndex);
                                                colName.Append(tableName); colName.Append(".");
                                                colName.Append("["); colName.Append(sqlString1); colName.Append("]");
                                                colName.Append(",");
                                            }
                                            rd2.Close();
                                        }
                                        else
                                        {
                                            rd2.Close();
                                        }
                                    }
                                    catch (OleDbException ex)
                                    {
                                        AppDebugInfoHelper.WriteLine(ex.Message);
                                    }
                                }
                            }
                            else
                            {
                                rd1.Close();
                            }
                        }
                        catch (OleDbException ex)
                        {
                            AppDebugInfoHelper.WriteLine(ex.Message);
                        }
                    }
                }
            }

            // The trailing comma is removed only when at least one column name was found, so an
            // empty select list is never sent.
            if (columns.Count != 0 && colName.Length != 0)
            {
                colName.Remove(colName.Length - 1, 1);

                // Rows are joined on ITY = TableITY and filtered by the packed group/device
                // address and the inclusive sample-time range. They are returned in ascending
                // sample-time order, capped at 12000.
                string sqlStrCol = "SELECT TOP 12000 ZJoinTable.TableITY,{0} " + 
                        "FROM {1},ZJoinTable WHERE ZJoinTable.SampleTime >= CDATE('{2}') AND ZJoinTable.SampleTime <= CDATE('{3}') " +
                        "AND {4}.ITY = ZJoinTable.TableITY AND {5}.GroupNO_DevAddr = {6} ORDER BY ZJoinTable.SampleTime";
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = string.Format(sqlStrCol, colName.ToString(), tableName, 
                                                           bgnSampleTime.ToString("yyyy-MM-dd HH:mm:ss"), 
                                                           endSampleTime.ToString("yyyy-MM-dd HH:mm:ss"),
                                                           tableName, tableName, groupAddr);
                OleDbDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    List<Double> readTypes = new List<double>();
                    Tuple<int,List<double>> row = new Tuple<int,List<double>>(reader.GetInt32(0), readTypes);
                    // Field 0 is the TableITY, so the value fields start at 1.
                    for (int i = 1; i < reader.FieldCount; i++)
                    {
                        // Only Int32, Boolean, Double and Int16 fields are kept. Any other type
                        // adds nothing, so a row's list can be shorter than the selected column
                        // list.
                        switch (reader.GetFieldType(i).Name)
                        {
                            case "Int32":
                                readTypes.Add((double)(reader.GetInt32(i)));
                                break;
                            case "Boolean":
                                readTypes.Add(Convert.ToDouble(reader.GetBoolean(i)));
                                break;
                            case "Double":
                                // DebuggerContext.Key1 is subtracted from stored doubles and the
                                // result is rounded to two decimals. Int16 values get
                                // DebuggerContext.Key2 subtracted and are not rounded.
                                readTypes.Add(Math.Round(reader.GetDouble(i) - DebuggerContext.Key1, 2));
                                break;
                            case "Int16":
                                readTypes.Add((double)(reader.GetInt16(i) - DebuggerContext.Key2));
                                break;
                            default:
                                break;
                        }
                    }
                    devTable.Add(row);
                }
                reader.Close();
            }

            return devTable;
        }

        public void TestMethod(OleDbConnection conn)
        {

        }

        /// <summary>
        /// The sink is called once for each table key with at least one column. When the range has
        /// no join records, it is still called with a null device table, so it can clear or show
        /// empty curves.
        /// </summary>
        protected void LoadCurveDataInternal(OleDbConnection currConn, Dictionary<Tuple<String, Int32>, List<CurveItemIndexInfo>> columns,
                                            DateTime bgnSampleTime, DateTime endSampleTime, IFillCurveData iFillCurveData)
        {
            if (currConn != null)
            {
                List<JoinTableRecord> joinTable = LoadJoinTable(currConn, bgnSampleTime, endSampleTime);
                // Reverses the order in which the join records were read before they are handed to
                // the sink.
                joinTable.Reverse();
                AppDebugInfoHelper.WriteLine("LoadCurveDataInternal:" + joinTable.Count.ToString());

                if (joinTable.Count != 0)
                {
                    foreach (KeyValuePair<Tuple<string, int>, List<CurveItemIndexInfo>> data in columns)
                    {
                        if (data.Value.Count != 0)
                        {
                            List<Tuple<int, List<double>>> devTable = LoadDevTable(currConn, data.Key, data.Value, bgnSampleTime, endSampleTime);
                            iFillCurveData.FillCurveData(data.Value, joinTable, devTable);
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<Tuple<string, int>, List<CurveItemIndexInfo>> data in columns)
                    {
                        if (data.Value.Count != 0)
                        {
                            iFillCurveData.FillCurveData(data.Value, joinTable, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the context's begin time and current sample time as the range.
        /// </summary>
        public void LoadCurveDataEx(List<CurveItemIndexInfo> columns, IFillCurveData iFillCurveData)
        {
            LoadCurveData(columns, App.DbgContext.BgnSampleTime, App.DbgContext.CurrentSampleTime, iFillCurveData);
        }

        /// <summary>
        /// Nothing is loaded unless a device group is selected and columns were requested. The
        /// connection is still opened first.
        /// </summary>
        public void LoadCurveData(List<CurveItemIndexInfo> columns, DateTime bgnSampleTime, DateTime endSampleTime, IFillCurveData iFillCurveData)
        {
            using (OleDbConnection conn = new OleDbConnection(ConnectionString))
            {
                conn.Open();
                if (App.DbgContext.CurrentDeviceGroup != null && columns.Count != 0)
                {
                    // Groups requested columns by their device. Columns whose address does not
                    // resolve in the current group are dropped.
                    Dictionary<Device, List<CurveItemIndexInfo>> devIndexItems = new Dictionary<Device, List<CurveItemIndexInfo>>();
                    foreach (CurveItemIndexInfo col in columns)
                    {
                        Device dd = App.DbgContext.CurrentDeviceGroup.GetDevice(col.Address);
                        if (dd != null)
                        {
                            if (!devIndexItems.ContainsKey(dd))
                            {
                                devIndexItems.Add(dd, new List<CurveItemIndexInfo>());
                            }
                            devIndexItems[dd].Add(col);
                        }
                    }

                    Dictionary<Tuple<String, Int32>, List<CurveItemIndexInfo>> columnDict = new 
                                                            Dictionary<Tuple<String, Int32>, List<CurveItemIndexInfo>>();
                    foreach (var data in devIndexItems)
                    {
                        List<CurveItemIndexInfo> value = data.Value;
                        List<UnitDatabaseTableMeta> values = data.Key.DevMeta.TableMetas;
                        // Packs the group address into the high byte over the device address,
                        // matching the GroupNO_DevAddr column. For example, group 3 and device 5
                        // give 3*256+5 = 773.
                        int groupAddrByte = (App.DbgContext.CurrentDeviceGroup.Addr << 8) + data.Key.DevInfo.IpAddress;
                        for (int i = 0; i < values.Count; i++)
                        {
                            Tuple<string, int> tuple = new Tuple<string, int>(values[i].Name, groupAddrByte);
                            if (!columnDict.ContainsKey(tuple))
                            {
                                columnDict.Add(tuple, new List<CurveItemIndexInfo>());
                            }
                            List<CurveItemIndexInfo> clmts = columnDict[tuple];
                            // A requested column joins a table's list when its Index equals a
                            // ParamIndex of that table. If several tables carry that index, the
                            // column is added to each of them.
                            foreach (var row in values[i].ColumnMetas)
                            {
                                foreach (var clItem in value)
                                {
                                    if (clItem.Index == row.ParamIndex)
                                    {
                                        clmts.Add(clItem);
                                    }
                                }
                            }
                        }
                    }

                    LoadCurveDataInternal(conn, columnDict, bgnSampleTime, endSampleTime, iFillCurveData);
                }
                conn.Close();
            }
        }
    }
}
