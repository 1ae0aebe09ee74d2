/*
 * Maintains the auxiliary tables of an OLE DB database and a background writer for queued save
 * jobs. The static constructor fills in the SQL text, exposes the four CREATE TABLE statements
 * through SqlClauses and starts the writer thread, so the thread runs from the first use of the
 * type. Callers hand ISave objects to AddDevInfo; SavingThreadFunc drains the shared concurrent
 * queue, giving each item its own connection, then sleeps ten seconds, until Stop clears the loop
 * flag and empties the queue. The Insert methods write rows into the tables created here, and
 * GetJoinTableDataReaderByTime reads ZJoinTable back by sampling time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using InterfaceLib;
using System.Diagnostics;
using System.Data;
using System.Collections.Concurrent;
using System.Threading;

namespace CentralACDebugger
{
    public class DatabaseAidTableHelper
    {
        private static string _devicesTableSql;
        private static string _tablesInfoSql;
        private static string _tableProtMetaInfoSql;
        private static string _insertTablesInfoSql;
        private static string _insertTableProtMetaSql;
        private static string _joinTableSql;
        private static string _insertJoinTableSql;

        /// <summary>
        /// Holds only the CREATE TABLE statements; the INSERT texts stay in the private fields and
        /// are used by the Insert methods.
        /// </summary>
        protected static List<string> _sqlClauses;
        public static List<string> SqlClauses
        {
            get { return _sqlClauses; }
        }

        static DatabaseAidTableHelper( )
        {
            _devicesTableSql = "CREATE TABLE ZDevices(GroupNO int, DevAddr int,MainProtVer int,DevVer int,DevId int,ProjectNO int)";
            _tablesInfoSql = "CREATE TABLE ZTableColsInfo(Name nvarchar(50) , ColIndex int,ParamIndex int)";
            // TableName is the primary key, so each table name can be registered only once.
            _tableProtMetaInfoSql = "CREATE TABLE ZTableProtMetaInfo(TableName nvarchar(50) PRIMARY KEY , ProtMetaId nvarchar (50))";
            _insertTablesInfoSql = "INSERT INTO ZTableColsInfo(Name,ColIndex,ParamIndex) VALUES(@name,@colIndex,@paramIndex)";
            _insertTableProtMetaSql = "INSERT INTO ZTableProtMetaInfo(TableName,ProtMetaId) VALUES(@tableName,@protMetaId)";
            // Id is filled by the database; InsertJoinRecord supplies only the other three
            // columns.
            _joinTableSql = "CREATE TABLE ZJoinTable(Id int IDENTITY,TableNames nvarchar(128),TableITY int,SampleTime datetime)";
            _insertJoinTableSql = "INSERT INTO ZJoinTable(TableNames,TableITY,SampleTime) VALUES(@tableNames,@tableITY,@samplingTime)";
            _sqlClauses = new List<string>
                              {
                                  _devicesTableSql,
                                  _tablesInfoSql,
                                  _tableProtMetaInfoSql,
                                  _joinTableSql
                              };

            // The queue and thread are created here, so the first access to any member of the
            // class starts the writer.
            _devInfoQueue = new ConcurrentQueue<ISave>( );
            
            _thread = new Thread( new ThreadStart( SavingThreadFunc ) );
            _thread.Name = "DatabaseAidTableHelper Thread";
            _thread.Start( );
        }

        protected static Thread _thread;

        /// <summary>
        /// Read by the writer loop once per pass; Stop sets it to false.
        /// </summary>
        protected static bool _isContinue = true;

        /// <summary>
        /// A concurrent queue lets AddDevInfo run on any thread while the writer thread dequeues.
        /// </summary>
        protected static ConcurrentQueue<ISave> _devInfoQueue;

        public static void AddDevInfo( ISave devInfo )
        {
            _devInfoQueue.Enqueue( devInfo );
        }

        public static void SavingThreadFunc()
        {
            while ( _isContinue )
            {
                ISave info;
                // Failed items are collected here and requeued only after the drain loop ends;
                // requeuing inside it would make TryDequeue hand them straight back and spin on
                // the same failure.
                List<ISave> retryItems = new List<ISave>( );
                while ( _devInfoQueue.TryDequeue( out info ) )
                {
                    if ( null != info )
                    {
                        // A fresh connection per item means one failure cannot leave a broken
                        // connection for the next; the using block disposes it even when Save
                        // throws an OleDbException.
                        using ( OleDbConnection conn = new OleDbConnection( App.DbgContext.ConnectionString ) )
                        {
                            try
                            {
                                conn.Open( );
                                info.Save( conn );
                                conn.Close( );
                            }
                            catch ( OleDbException e )
                            {
                                // This HRESULT is the generic OLE DB failure code. Such items are
                                // requeued after this drain loop, so they are retried on the next
                                // pass, after the sleep.
                                if ( e.ErrorCode == -2147467259 )
                                {
                                    //将信息再次存入队列待下次存储
                                    retryItems.Add( info );
                                }

                                // Logged for every OleDbException, including ones whose item is
                                // not kept for retry and is thus dropped.
                                AppDebugInfoHelper.WriteLine( "DatabaseAidTableHelper:save" + e.Message );
                            }
                        }
                    }
                }

                // Requeued items wait out the sleep below, so a failing save is retried about
                // every ten seconds until it succeeds or Stop empties the queue.
                foreach ( ISave retryItem in retryItems )
                {
                    _devInfoQueue.Enqueue( retryItem );
                }

                //10秒后继续
                Thread.Sleep( 10000 );
            }
        }

        public static void Stop( )
        {
            // The loop checks this flag only at the top of a pass, so the writer may finish its
            // current drain and sleep before exiting.
            _isContinue = false;
            ISave info;
            // Pending items are discarded, not saved.
            while ( _devInfoQueue.TryDequeue( out info ) )
            {

            }
        }

        /// <summary>
        /// 插入表连接记录
        /// </summary>
        /// <param name="tableNames"></param>
        /// <param name="ity"></param>
        /// <param name="samplingTime"></param>
        public static void InsertJoinRecord( OleDbConnection conn, string tableNames, int ity, DateTime samplingTime )
        {
            // Uses the caller's connection, which must already be open; this method neither opens
            // nor closes it. Errors are logged and not rethrown.
            OleDbCommand cmd = new OleDbCommand( );
            cmd.Connection = conn;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = _insertJoinTableSql;
            // OLE DB binds parameters by position, not by name, so they are added in the same
            // order as the columns in the VALUES list.
            cmd.Parameters.Add( new OleDbParameter( "@tableNames", OleDbType.VarWChar, 128 ) );
            cmd.Parameters.Add( new OleDbParameter( "@tableITY", SqlDbType.Int ) );
            cmd.Parameters.Add( new OleDbParameter( "@samplingTime", SqlDbType.DateTime ) );
            try
            {
                cmd.Parameters["@tableNames"].Value = tableNames;
                cmd.Parameters["@tableITY"].Value = ity;
                // Passed as text with whole seconds, so a time of 14:05:09.750 is stored as
                // 14:05:09.
                cmd.Parameters["@samplingTime"].Value = samplingTime.ToString( "yyyy-MM-dd HH:mm:ss" );
                try
                {
                    cmd.ExecuteNonQuery( );
                }
                catch ( OleDbException e )
                {
                    Trace.WriteLine( e.Message );
                    StringBuilder builder = new StringBuilder( );
                    builder.Append( "DatabaseAidTableHelper.InsertJoinRecord:" );
				    builder.Append( tableNames );
				    builder.Append( " " );
				    builder.Append( samplingTime.ToLongTimeString());
                    builder.Append( " " );
                    builder.Append( e.Message );
                    AppDebugInfoHelper.WriteLine( e.Message );
                }
            }
            catch ( Exception e )
            {
                AppDebugInfoHelper.WriteLine( "DatabaseAidTableHelper.InsertJoinRecord:" + e.Message );
            }
        }

        /// <summary>
        /// 插入ZTableProtMetaInfo记录
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="protMetaId"></param>
        public static void InsertTableProtMetaInfo( string tableName, string protMetaId )
        {
            // Opens and closes its own connection per call, unlike InsertJoinRecord.
            using ( OleDbConnection conn = new OleDbConnection( App.DbgContext.ConnectionString ) )
            {
                conn.Open( );
                OleDbCommand cmd = new OleDbCommand( );
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = _insertTableProtMetaSql;
                cmd.Parameters.Add( new OleDbParameter( "@tableName", OleDbType.VarWChar, 50 ) );
                cmd.Parameters.Add( new OleDbParameter( "@protMetaId", OleDbType.VarWChar, 50 ) );
                try
                {
                    cmd.Parameters["@tableName"].Value = tableName;
                    cmd.Parameters["@protMetaId"].Value = protMetaId;
                    try
                    {
                        // A repeated table name violates the primary key; the error is only
                        // logged.
                        cmd.ExecuteNonQuery( );
                    }
                    catch ( OleDbException e )
                    {
                        Trace.WriteLine( e.Message );
                        StringBuilder builder = new StringBuilder( );
                        builder.Append( "DatabaseAidTableHelper.InsertTableProtMetaInfo:" );
                        builder.Append( tableName );
                        builder.Append( " " );
                        builder.Append( protMetaId );
                        builder.Append( " " );
                        builder.Append( e.Message );
                        AppDebugInfoHelper.WriteLine( e.Message );
                    }
                }
                catch ( Exception e )
                {
                    AppDebugInfoHelper.WriteLine( "DatabaseAidTableHelper.InsertTableProtMetaInfo:" + e.Message );
                }
                conn.Close( );
            }
        }

        /// <summary>
        /// 插入ZTableColInfo中多条记录
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="colMetas"></param>
        public static void InsertTableColsInfo( string tableName, List< ColumnMeta > colMetas )
        {
            // An empty column list returns without opening a connection.
            if ( colMetas.Count != 0 )
            {
                using ( OleDbConnection conn = new OleDbConnection( App.DbgContext.ConnectionString ) )
                {
                    conn.Open( );
                    InsertTableColsInfo( conn, tableName, colMetas );
                    conn.Close( );
                }
            }
        }

        public static void InsertTableColsInfo( OleDbConnection conn, string tableName, List<ColumnMeta> colMetas )
        {
            if ( colMetas.Count != 0 )
            {
                // One command is reused for every column; only the parameter values change per
                // row, so it is prepared once before the first execute.
                OleDbCommand cmd = new OleDbCommand( );
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = _insertTablesInfoSql;
                cmd.Parameters.Add( new OleDbParameter( "@name", OleDbType.VarWChar, 50 ) );
                cmd.Parameters.Add( new OleDbParameter( "@colIndex", OleDbType.Integer ) );
                cmd.Parameters.Add( new OleDbParameter( "@paramIndex", OleDbType.Integer ) );

                bool isPrepared = false;

                // Column indexes are numbered from 3 upward in list order: three ColumnMetas are
                // stored with ColIndex 3, 4 and 5.
                int parCount = 3;
                foreach ( var colMeta in colMetas )
                {
                    try
                    {
                        cmd.Parameters[ 0 ].Value = tableName;
                        cmd.Parameters[ 1 ].Value = parCount;
                        cmd.Parameters[ 2 ].Value = colMeta.ParamIndex;
                        // Incremented before executing, so a row that fails still uses up its
                        // index and the next row keeps its own.
                        parCount += 1;

                        try
                        {
                            if ( !isPrepared )
                            {
                                cmd.Prepare( );
                                isPrepared = true;
                            }
                            // A failure on one row is logged and the loop goes on with the next
                            // column.
                            cmd.ExecuteNonQuery( );
                        }
                        catch ( OleDbException e )
                        {
                            Trace.WriteLine( e.Message );
                            StringBuilder builder = new StringBuilder( );
                            builder.Append( "DatabaseAidTableHelper.InsertTableColsInfo:" );
                            builder.Append( tableName );
                            builder.Append( " " );
                            builder.Append( e.Message );
                            AppDebugInfoHelper.WriteLine( e.Message );
                        }
                    }
                    catch ( Exception e )
                    {
                        AppDebugInfoHelper.WriteLine( "DatabaseAidTableHelper.InsertTableColsInfo:" + e.Message );
                    }
                }
               
            }
        }

        protected static void InsertTableColInfo( )
        {
            
        }

        

        /// <summary>
        /// 根据给定的时间区间获取相应的表名的IDataReader
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="bgnSampleTime"></param>
        /// <param name="endSampleTime"></param>
        /// <returns></returns>
        public static OleDbDataReader GetJoinTableDataReaderByTime( System.Data.OleDb.OleDbConnection conn, DateTime bgnSampleTime, DateTime endSampleTime )
        {
            OleDbCommand cmd = new OleDbCommand( );
            // Bounds are inclusive and rows come newest first; at most 12000 rows are returned, so
            // for a long range the oldest matches are cut off.
            string sql = "SELECT TOP 12000 ZJoinTable.TableITY,ZJoinTable.SampleTime FROM ZJoinTable WHERE "
				+ "SampleTime >= CDATE('{0}') "
				+ " AND "
				+ " SampleTime <= CDATE('{1}') "
				+ "ORDER BY SampleTime DESC";
            cmd.Connection = conn;
            // The times are formatted into the SQL text for CDATE instead of being bound as
            // parameters.
            cmd.CommandText = string.Format( sql, 
				bgnSampleTime.ToString( "yyyy-MM-dd HH:mm:ss" ),
				endSampleTime.ToString( "yyyy-MM-dd HH:mm:ss" ) );
            cmd.CommandType = CommandType.Text;
            // The caller owns the returned reader and must close it; conn has to be open, and the
            // reader yields TableITY and SampleTime only.
            return cmd.ExecuteReader( );
        }
    }
}
