/*
 * Builds the application's Access database. CreateMdb copies a sample .mdb to the default path,
 * sets its password from App.DbgContext.Dbpwd, and then runs the fixed aid-table SQL.
 * CreateDatabaseTables creates one table per UnitDatabaseTableMeta and records each table's
 * columns and protocol id through DatabaseAidTableHelper. SQL failures are written to
 * AppDebugInfoHelper and the loop moves on rather than stopping.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
using InterfaceLib;
using ADOX;
using System.Text;

namespace CentralACDebugger
{
    public class CreateDbHelper
    {
        public static void CreateMdb()
        {
            //Create Database Beginning
            ADOX.Catalog catalog = new ADOX.Catalog();

            // File.Copy without overwrite throws if the target file already exists, so this step
            // requires that no database exists at DefaultDatabaseFilePath.
            File.Copy(AppConfig.ExecutableFilePath + "/sample_ch.mdb", App.DbgContext.DefaultDatabaseFilePath);


            // The copy is first opened with the sample connection string, because its password has
            // not yet been changed.
            using (OleDbConnection connection = new OleDbConnection(App.DbgContext.ConnectionStringSample))
            {
                connection.Open();
                // Jet syntax is ALTER DATABASE PASSWORD new old, so this replaces the sample
                // password with App.DbgContext.Dbpwd.
                OleDbCommand command = new OleDbCommand("ALTER DATABASE PASSWORD "
                        + App.DbgContext.Dbpwd + " SAMPLE_DB_PASSWORD", connection);

                try
                {
                    command.ExecuteNonQuery();
                }
                catch (Exception excp)
                {
                    StringBuilder sbTmp = new StringBuilder();
                    sbTmp.Append("CreateDatabaseAidTables Fail:");
                    sbTmp.Append(command.CommandText);
                    sbTmp.Append(" ");
                    sbTmp.Append(excp.Message);
                    AppDebugInfoHelper.WriteLine(sbTmp.ToString());
                    
                }
                finally
                {
                    connection.Close();
                }
            }
            //Create Database Finishing
            CreateDatabaseAidTables();
        }

        /// <summary>
        /// Runs each statement in DatabaseAidTableHelper.SqlClauses in list order on one shared
        /// command and connection. An OleDbException is logged for its statement and the next
        /// statement still runs; other exception types propagate. With an empty list, no connection
        /// is opened.
        /// </summary>
        private static void CreateDatabaseAidTables()
        {
            List<string>.Enumerator sqlClausesEnumerator = DatabaseAidTableHelper.SqlClauses.GetEnumerator();
            if (DatabaseAidTableHelper.SqlClauses.Count > 0)
                using (OleDbConnection connection = new OleDbConnection(App.DbgContext.ConnectionString))
                {
                    connection.Open();
                    OleDbCommand command = new OleDbCommand();
                    command.Connection = connection;
                    command.CommandType = CommandType.Text;
                    while (sqlClausesEnumerator.MoveNext())
                    {
                        command.CommandText = sqlClausesEnumerator.Current;
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (OleDbException excp)
                        {
                            StringBuilder sbTmp = new StringBuilder();
                            sbTmp.Append("CreateDatabaseAidTables Fail:");
                            sbTmp.Append(command.CommandText);
                            sbTmp.Append(" ");
                            sbTmp.Append(excp.Message);
                            AppDebugInfoHelper.WriteLine(sbTmp.ToString());
                        }
                    }
                    connection.Close();
                }
        }

        public static void CreateDatabaseTables()
        {
            if (UnitDatabaseTableMetas.GetAllItems().Count > 0)
            {
                using (OleDbConnection connection = new OleDbConnection(App.DbgContext.ConnectionString))
                {
                    connection.Open();
                    OleDbCommand command = new OleDbCommand();
                    command.Connection = connection;
                    command.CommandType = CommandType.Text;
                    Dictionary<string, UnitDatabaseTableMeta>.Enumerator dictUnitenum
                        = UnitDatabaseTableMetas.GetAllItems().GetEnumerator();
                    AppDebugInfoHelper.WriteLine("UnitDatabaseTableMetas count:" + UnitDatabaseTableMetas.GetAllItems().Count.ToString());
                    while (dictUnitenum.MoveNext())
                    {
                        try
                        {
                            // GetCreateTableSql receives the open connection, so it can consult
                            // the database while it builds the statement.
                            command.CommandText = dictUnitenum.Current.Value.GetCreateTableSql(connection);
                            try
                            {
                                command.ExecuteNonQuery();

                                // Column and protocol-id rows are recorded only after CREATE TABLE
                                // succeeds. A failure in these inserts is caught by the same
                                // OleDbException handler.
                                DatabaseAidTableHelper.InsertTableColsInfo(
                                    dictUnitenum.Current.Value.Name, dictUnitenum.Current.Value.ColumnMetas);
                                DatabaseAidTableHelper.InsertTableProtMetaInfo(
                                    dictUnitenum.Current.Value.Name
                                    , dictUnitenum.Current.Value.ProtMeta.GetId());
                            }
                            catch (OleDbException excp)
                            {
                                System.Diagnostics.Trace.WriteLine(excp.Message);
                                StringBuilder sbTmp = new StringBuilder();
                                sbTmp.Append("CreateDatabaseTables Fail:");
                                sbTmp.Append(command.CommandText);
                                sbTmp.Append(excp.Message);
                                AppDebugInfoHelper.WriteLine(sbTmp.ToString());
                            }
                        }
                        catch (Exception excp)
                        {
                            AppDebugInfoHelper.WriteLine("CreateDatabaseTables Fail:" + excp.Message);
                        }
                    }
                    connection.Close();
                }
            }
        }
    }
}
