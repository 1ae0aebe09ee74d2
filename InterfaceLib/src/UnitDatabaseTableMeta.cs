/*
 * Maps device parameters to one database table through OleDb. It builds CREATE TABLE text and a
 * matching parameterized INSERT, then writes one row per device. GetCreateTableSql must run first:
 * it caches the CREATE text and leaves the INSERT text in _tableColsBuilder, which PrepareCmd
 * reuses for the new command each Save creates. Both builders walk ColumnMetas in the same order
 * after three fixed columns. FillRecord fills parameters by position, so the column list, the
 * parameter list and the values must stay aligned. ParamIndex 65535 marks a component id text
 * column rather than a protocol parameter.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Data.OleDb;
using System.Diagnostics;

namespace InterfaceLib
{
    public class UnitDatabaseTableMeta
    {
        /// <summary>
        /// Marks the CoId column. FillRecord fills it with group number and IP address text instead
        /// of a device reading.
        /// </summary>
        private const int ComponentIdParamIndex = 65535;

        OleDbCommand _insertCmd = null;

        public string Name { get; set; }

        public List<ColumnMeta> ColumnMetas { get; set; }
        public HashSet<int> Addrs { get; set; }
        /// <summary>
        /// Set when a build finds no columns, a missing item meta or an empty label name. Nothing
        /// here clears it after the constructor.
        /// </summary>
        public bool HasError
        {
            get;
            set;
        }

        /// <summary>
        /// Once this is non-empty, later calls return it at once, whatever connection they pass, so
        /// _tableColsBuilder is never appended to a second time.
        /// </summary>
        private string _createTabelSql = string.Empty;
        /// <summary>
        /// Holds "INSERT INTO ... VALUES(...)" after a successful GetCreateTableSql; PrepareCmd
        /// reads it back.
        /// </summary>
        private StringBuilder _tableColsBuilder = new StringBuilder();

        public ProtocolMeta ProtMeta
        {
            get;
            set;
        }

        /// <summary>
        /// Only "zh-CN" selects the label Name as the column name. Any other value, null included,
        /// uses RefrenceName.
        /// </summary>
        private string LanguageID { get; set; }

        public UnitDatabaseTableMeta(ProtocolMeta protMeta, string language)
        {
            HasError = false;
            ProtMeta = protMeta;
            LanguageID = language;
        }

        /// <summary>
        /// The CAN loader also hands in the session's guid; the table has no use for it.
        /// </summary>
        public UnitDatabaseTableMeta(ProtocolMeta protMeta, string guid, string language)
            : this(protMeta, language)
        {
        }

        public string GetCreateTableSql(OleDbConnection conn)
        {
            if (_createTabelSql != string.Empty)
            {
                return _createTabelSql;
            }
                
            // With no columns it flags an error and returns an empty string before any builder is
            // touched.
            if (ColumnMetas.Count == 0)
            {
                HasError = true;
                return string.Empty;
            }
            _insertCmd = new OleDbCommand();
            _insertCmd.CommandType = System.Data.CommandType.Text;
            _insertCmd.Connection = conn;

            StringBuilder createTableSql = new StringBuilder();
            createTableSql.Append("CREATE TABLE ");
            createTableSql.Append(Name);
            // Three fixed columns come first. The trailing comma on every list is removed after
            // the loop.
            createTableSql.Append("(ITY int,GroupNO_DevAddr int, SampleTime datetime,");

            _tableColsBuilder.Append("INSERT INTO ");
            _tableColsBuilder.Append(Name);
            _tableColsBuilder.Append("(ITY,GroupNO_DevAddr,SampleTime,");

            StringBuilder tableValuesBuilder = new StringBuilder();
            tableValuesBuilder.Append(" VALUES(@ity,@groupNO_DevAddr,@sampleTime,");

            // The order of these additions sets the positions FillRecord writes: 0 identity, 1
            // group and address, 2 sample time, then one parameter per column.
            _insertCmd.Parameters.Add(new OleDbParameter("@ity", OleDbType.Integer));
            _insertCmd.Parameters.Add(new OleDbParameter("@groupNO_DevAddr", OleDbType.Integer));
            _insertCmd.Parameters.Add(new OleDbParameter("@sampleTime", OleDbType.Date));

            //测控点
            foreach (ColumnMeta colMeta in ColumnMetas)
            {
                // The component id column is named CoId, typed nvarchar(50) and left unbracketed.
                // No protocol lookup is done for it.
                if (colMeta.ParamIndex == ComponentIdParamIndex)
                {
                    colMeta.Name = "CoId";
                    colMeta.ParameterizedName = "@" + colMeta.Name;
                    createTableSql.Append(colMeta.Name);
                    createTableSql.Append(" nvarchar(50) ");
                    createTableSql.Append(",");

                    _tableColsBuilder.Append(colMeta.Name);
                    _tableColsBuilder.Append(",");

                    tableValuesBuilder.Append(colMeta.ParameterizedName);
                    tableValuesBuilder.Append(",");

                    var oleDbParam = new OleDbParameter(colMeta.ParameterizedName, OleDbType.VarWChar, 50);
                    _insertCmd.Parameters.Add(oleDbParam);

                    continue;
                }

                try
                {
                    var paramLabelInfo = ProtMeta.GetParamLabelInfo((ushort)colMeta.ParamIndex);
                    var item = ProtMeta.GetParamItemMeta((ushort)colMeta.ParamIndex);
                    // A missing item meta or an empty label name aborts the whole build with an
                    // empty string. An exception, by contrast, only skips this one column.
                    if (item == null)
                    {
                        HasError = true;
                        return string.Empty;
                    }

                    if (paramLabelInfo.Name == null ||
                        paramLabelInfo.Name == string.Empty ||
                        paramLabelInfo.Name.Length == 0)
                    {
                        HasError = true;
                        return string.Empty;
                    }

                    if (LanguageID == "zh-CN")
                    {
                        colMeta.Name = paramLabelInfo.Name;
                    }
                    else
                    {
                        colMeta.Name = paramLabelInfo.RefrenceName;
                    }

                    // The parameter name comes from the item's DB name for this index, not from
                    // the column name. For example, index 0x0203 on a bits item gives "@" plus
                    // RefrenceValueFields[3].
                    colMeta.ParameterizedName = "@" + item.GetDBParamName((ushort)colMeta.ParamIndex);
                    // Brackets let label text that holds spaces or symbols stand as one column
                    // name.
                    var colName = "[" + colMeta.Name + "]";
                    createTableSql.Append(colName);

                    _tableColsBuilder.Append(colName);
                    _tableColsBuilder.Append(",");

                    tableValuesBuilder.Append(colMeta.ParameterizedName);
                    tableValuesBuilder.Append(",");

                    string colType;
                    // Column type follows the item kind: bits become bit/Boolean, enum becomes
                    // smallint/SmallInt, and anything else becomes float/Single. FillRecord later
                    // reads these OleDbType values to choose how to fetch each value.
                    if (item.IsBits)
                    {
                        colType = " bit ";
                        _insertCmd.Parameters.Add(new OleDbParameter(colMeta.ParameterizedName, OleDbType.Boolean));
                    }
                    else if (item.IsEnum)
                    {
                        colType = " smallint ";
                        _insertCmd.Parameters.Add(new OleDbParameter(colMeta.ParameterizedName, OleDbType.SmallInt));
                    }
                    else
                    {
                        colType = " float ";
                        _insertCmd.Parameters.Add(new OleDbParameter(colMeta.ParameterizedName, OleDbType.Single));
                    }

                    createTableSql.Append(colType);
                    createTableSql.Append(",");
                }
                catch (Exception ex)
                {
                    // Every exception source in this try comes before the first append, so a
                    // failing column is left out of all three lists together. The failure is
                    // traced and logged under the GetCreateTableSql label.
                    Trace.WriteLine(ex.Message);
                    var builder = new StringBuilder();
                    builder.Append(Name);
                    builder.Append(":");
                    builder.Append("GetCreateTableSql");
                    builder.Append(" ");
                    builder.Append(ex.Message);
                    AppDebugInfoHelper.WriteLine(builder.ToString());
                    continue;
                }
            }
            
            //去掉最后的逗号
            createTableSql.Remove(createTableSql.Length - 1, 1);
            createTableSql.Append(")");

            // Every list ends with a comma, so removing the last character is always valid; if
            // every column was skipped, the comma after the fixed part goes. Example for table T,
            // one float column [A] and parameter @a: "CREATE TABLE T(ITY int,GroupNO_DevAddr int,
            // SampleTime datetime,[A] float )" and "INSERT INTO
            // T(ITY,GroupNO_DevAddr,SampleTime,[A]) VALUES(@ity,@groupNO_DevAddr,@sampleTime,@a)".
            _tableColsBuilder.Remove(_tableColsBuilder.Length - 1, 1);
            _tableColsBuilder.Append(")");

            tableValuesBuilder.Remove(tableValuesBuilder.Length - 1, 1);
            tableValuesBuilder.Append(")");

            // The cache is written only here, so only a build that reaches the end is reused.
            _createTabelSql = createTableSql.ToString();
            _tableColsBuilder.Append(" ");
            _tableColsBuilder.Append(tableValuesBuilder);
            // _insertCmd takes the full INSERT text, and _tableColsBuilder keeps the same text for
            // PrepareCmd.
            _insertCmd.CommandText = _tableColsBuilder.ToString();
            return _createTabelSql;
        }

        /// <summary>
        /// Fills the parameters of cmd by position, following the order of ColumnMetas. A column that
        /// cannot be read is stored as null; any other failure is only traced, so a row may be
        /// inserted with values left over from the previous device.
        /// </summary>
        protected void  FillRecord(OleDbCommand cmd, Device dev, DateTime samplingTime, int identity)
        {
            try
            {
                var colsEnumerator = ColumnMetas.GetEnumerator();
                cmd.Parameters[0].Value = identity;
                // GroupNO is shifted into the bits above the low 8 and IpAddress is added: GroupNO
                // 2 with IpAddress 5 gives (2 << 8) + 5 = 517.
                cmd.Parameters[1].Value = (dev.DevInfo.GroupNO << 8) + dev.DevInfo.IpAddress;
                // The time is passed as a "yyyy-MM-dd HH:mm:ss" string in 24-hour form, so
                // fractions of a second are dropped.
                cmd.Parameters[2].Value = samplingTime.ToString("yyyy-MM-dd HH:mm:ss");
                // Column values start at position 3, after the three fixed parameters.
                int paramsIndex = 3;
                while (colsEnumerator.MoveNext())
                {
                    try
                    {
                        if (colsEnumerator.Current.ParamIndex == ComponentIdParamIndex)
                        {
                            // GroupNO 2 with IpAddress 5 gives "2_5".
                            string coName = dev.DevInfo.GroupNO.ToString() + "_" + dev.DevInfo.IpAddress.ToString();
                            cmd.Parameters[paramsIndex].Value = coName;
                            paramsIndex++;
                            continue;
                        }

                        // The fetch is chosen by the parameter's OleDbType, which PrepareCmd set
                        // from the item kind. SmallInt parameters receive GetParamFloatValue's
                        // result as returned, and Single parameters receive it cast to float.
                        if (cmd.Parameters[paramsIndex].OleDbType == OleDbType.SmallInt)
                        {
                            cmd.Parameters[paramsIndex].Value = dev.GetParamFloatValue((ushort)colsEnumerator.Current.ParamIndex);
                        }
                        else if (cmd.Parameters[paramsIndex].OleDbType == OleDbType.Boolean)
                        {
                            cmd.Parameters[paramsIndex].Value = dev.GetBoolValue((ushort)colsEnumerator.Current.ParamIndex);
                        }
                        else
                        {
                            cmd.Parameters[paramsIndex].Value =(float) dev.GetParamFloatValue((ushort)colsEnumerator.Current.ParamIndex);
                        }
                        // The index moves forward after every column, and a column whose read
                        // fails is stored as null so later values keep their positions.
                        paramsIndex++;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                        cmd.Parameters[paramsIndex].Value = DBNull.Value;
                        paramsIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        public void Save(OleDbConnection conn, List<Device> devs, int identity, DateTime samplingTime, HashSet<string> insertedTables)
        {
            // Every call builds a new command and disposes it when the loop ends.
            using (OleDbCommand cmd = PrepareCmd(conn))
            {
                var devsEnumerator = devs.GetEnumerator();
                // Prepare runs once, just before the first execute. Later devices reuse the
                // prepared command with new values.
                bool prepared = false;
                while (devsEnumerator.MoveNext())
                {
                    // FillRecord runs outside the try below, but it catches its own exceptions.
                    FillRecord(cmd, devsEnumerator.Current, samplingTime, identity);
                    try
                    {
                        if (!prepared)
                        {
                            cmd.Prepare();
                            prepared = true;
                        }
                        cmd.ExecuteNonQuery();
                        // The table name is added after each successful row. Because
                        // insertedTables is a HashSet, the name is kept only once.
                        insertedTables.Add(Name);
                    }
                    catch (Exception ex)
                    {
                        // A failed insert is logged with table, device address, SQL and message,
                        // and the loop goes on to the next device. If Prepare itself failed,
                        // prepared stays false and Prepare is tried again for the next device.
                        var builder = new StringBuilder();
                        builder.Append(Name);
                        builder.Append(":");
                        builder.Append("Save");
                        builder.Append(" ");
                        builder.Append(devsEnumerator.Current.DevInfo.IpAddress);
                        builder.Append(" ");
                        builder.Append(cmd.CommandText);
                        builder.Append(" ");
                        builder.Append(ex.Message);
                        AppDebugInfoHelper.WriteLine(builder.ToString());
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new command with the same parameter layout as GetCreateTableSql, repeating its
        /// lookups and again setting Name and ParameterizedName on each ColumnMeta. Its command
        /// text comes from _tableColsBuilder. The caller owns the command, and Save disposes it
        /// through using.
        /// </summary>
        protected OleDbCommand PrepareCmd(OleDbConnection conn)
        {
            if (ColumnMetas.Count == 0)
            {
                HasError = true;
                return null;
            }
            OleDbCommand insertCmd = new OleDbCommand();
            insertCmd.CommandType = System.Data.CommandType.Text;
            insertCmd.Connection = conn;

            insertCmd.Parameters.Add(new OleDbParameter("@ity", OleDbType.Integer));
            insertCmd.Parameters.Add(new OleDbParameter("@groupNO_DevAddr", OleDbType.Integer));
            insertCmd.Parameters.Add(new OleDbParameter("@sampleTime", OleDbType.Date));

            //测控点
            foreach (ColumnMeta colMeta in ColumnMetas)
            {
                if (colMeta.ParamIndex == ComponentIdParamIndex)
                {
                    colMeta.Name = "CoId";
                    colMeta.ParameterizedName = "@" + colMeta.Name;
                    var oleDbParam = new OleDbParameter(colMeta.ParameterizedName, OleDbType.VarWChar, 50);
                    insertCmd.Parameters.Add(oleDbParam);

                    continue;
                }

                try
                {
                    var paramLabelInfo = ProtMeta.GetParamLabelInfo((ushort)colMeta.ParamIndex);
                    var item = ProtMeta.GetParamItemMeta((ushort)colMeta.ParamIndex);
                    // Returns null with HasError set if any column lacks an item meta or a label
                    // name.
                    if (item == null)
                    {
                        HasError = true;
                        return null;
                    }

                    if (paramLabelInfo.Name == null ||
                        paramLabelInfo.Name == string.Empty ||
                        paramLabelInfo.Name.Length == 0)
                    {
                        HasError = true;
                        return null;
                    }

                    if (LanguageID == "zh-CN")
                    {
                        colMeta.Name = paramLabelInfo.Name;
                    }
                    else
                    {
                        colMeta.Name = paramLabelInfo.RefrenceName;
                    }

                    colMeta.ParameterizedName = "@" + item.GetDBParamName((ushort)colMeta.ParamIndex);

                    if (item.IsBits)
                    {
                        insertCmd.Parameters.Add(new OleDbParameter(colMeta.ParameterizedName, OleDbType.Boolean));
                    }
                    else if (item.IsEnum)
                    {
                        insertCmd.Parameters.Add(new OleDbParameter(colMeta.ParameterizedName, OleDbType.SmallInt));
                    }
                    else
                    {
                        insertCmd.Parameters.Add(new OleDbParameter(colMeta.ParameterizedName, OleDbType.Single));
                    }
                }
                catch (Exception ex)
                {
                    // A lookup exception skips this parameter, just as GetCreateTableSql skips the
                    // column. Positions stay matched as long as the same columns fail both times.
                    Trace.WriteLine(ex.Message);
                    var builder = new StringBuilder();
                    builder.Append(Name);
                    builder.Append(":");
                    builder.Append("GetCreateTableSql");
                    builder.Append(" ");
                    builder.Append(ex.Message);
                    AppDebugInfoHelper.WriteLine(builder.ToString());
                    continue;
                }
            }

            // The text is empty unless GetCreateTableSql has completed, because the builder is
            // filled only there.
            insertCmd.CommandText = _tableColsBuilder.ToString();
            return insertCmd;
        }
    }
}
