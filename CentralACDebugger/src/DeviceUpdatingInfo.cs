/*
 * Writes a device's project number back to the ZDevices row found by its group number and device
 * address.
 */
using System;
using System.Data;
using System.Data.OleDb;
using InterfaceLib;

namespace CentralACDebugger
{
    public class DeviceUpdatingInfo : ISave
    {
        private static string _updateDevSql = "UPDATE ZDevices SET ProjectNO=@projectNO WHERE GroupNO=@groupNO AND DevAddr=@devAddr";

        public Int32 ProjectNO { set; get; }

        public Int32 GroupNO { set; get; }

        public Int32 IpAddress { set; get; }

        public void Save(OleDbConnection conn)
        {
            // OleDb binds parameters by their position, not their name, so the order they are
            // added in must match the order of the placeholders in the UPDATE text. Setting the
            // values by name afterwards can be done in any order.
            OleDbCommand cmd = new OleDbCommand()
            {
                Connection = conn,
                CommandType = CommandType.Text,
                CommandText = _updateDevSql,
                Parameters = { new OleDbParameter("@projectNO", SqlDbType.Int),
                               new OleDbParameter("@groupNO", SqlDbType.Int),
                               new OleDbParameter("@devAddr", SqlDbType.Int) }
            };
            cmd.Parameters["@groupNO"].Value = GroupNO;
            cmd.Parameters["@devAddr"].Value = IpAddress;
            cmd.Parameters["@projectNO"].Value = ProjectNO;
            cmd.ExecuteNonQuery();
        }
    }
}
