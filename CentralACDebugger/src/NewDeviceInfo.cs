/*
 * Holds the identity of a newly found device and writes it as one row into the ZDevices table,
 * through an OleDb connection that the caller supplies and must already have opened.
 */
using System.Data.SqlClient;
using System.Data;
using InterfaceLib;
using System.Data.OleDb;

namespace CentralACDebugger
{
    public class NewDeviceInfo : ISave 
    {
        #region 属性

        public int GroupNO { get; set; }//机组號

        /// <summary>
        /// Stored in the DevAddr column.
        /// </summary>
        public int IpAddress { get; set; }// 设备IP
        public int MainProtVer { get; set; }// 主协议版本
        public int DeviceVer { get; set; }//设备版本
        public int DeviceId { get; set; }// 设备Id
        public int ProjectNO { get; set; }// 工程編號,即數據庫文件名後綴數字
        #endregion


        /// <summary>
        /// The parameter names only label the values: OleDb binds by position, so the Parameters
        /// list below must keep the same order as the VALUES list.
        /// </summary>
        static string _insertDevSql =
           "INSERT INTO ZDevices(GroupNO,DevAddr,MainProtVer,DevVer,DevId,ProjectNO) VALUES(@groupNO,@devAddr,@mainProtVer,@devVer,@devId,@projectNO)";

        #region ISave 成员

        /// <summary>
        /// Builds a fresh command on each call, fills every parameter from the properties and
        /// inserts one row; errors from the provider propagate to the caller.
        /// </summary>
        public void Save(System.Data.OleDb.OleDbConnection conn)
        {

           OleDbCommand insertDeviceCmd = new OleDbCommand()
            {
                Connection=conn, CommandType=System.Data.CommandType.Text,CommandText=_insertDevSql,
                Parameters={ 
                    new OleDbParameter("@groupNO", System.Data.SqlDbType.Int),
                    new OleDbParameter("@devAddr", System.Data.SqlDbType.Int),
                    new OleDbParameter("@mainProtVer", System.Data.SqlDbType.Int),
                    new OleDbParameter("@devVer", System.Data.SqlDbType.Int),
                    new OleDbParameter("@devId", System.Data.SqlDbType.Int),
                    new OleDbParameter("@projectNO", System.Data.SqlDbType.Int)                            
                    }
            };
            // Values are looked up by ParameterName, so renaming a parameter here needs the same
            // rename in the initializer above.
            insertDeviceCmd.Parameters["@groupNO"].Value =GroupNO ; 
            insertDeviceCmd.Parameters["@devAddr"].Value = IpAddress; 
            insertDeviceCmd.Parameters["@mainProtVer"].Value = MainProtVer; 
            insertDeviceCmd.Parameters["@devVer"].Value = DeviceVer;
            insertDeviceCmd.Parameters["@devId"].Value = DeviceId; 
            insertDeviceCmd.Parameters["@projectNO"].Value = ProjectNO; 

            insertDeviceCmd.ExecuteNonQuery();
            
        }

        #endregion
    }
}
