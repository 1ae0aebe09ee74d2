/*
 * Queued save job that records a table's columns in ZTableColsInfo.
 */
using System.Collections.Generic;
using InterfaceLib;
using System.Data.OleDb;

namespace CentralACDebugger
{
    public class TableColInfo : ISave
    {
        public string TableName { get; set; }

        public List<ColumnMeta> ColMetas { get; set; }

        public void Save( OleDbConnection conn )
        {
            // Skips when the name is null or empty or ColMetas is null; the passed connection goes
            // unused.
            if ( TableName != null && TableName != string.Empty && ColMetas != null )
            {
                DatabaseAidTableHelper.InsertTableColsInfo( TableName, ColMetas );
            }
        }

        
    }
}
