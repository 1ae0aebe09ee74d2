/*
 * Writes an object's state through an OLE DB connection the caller supplies.
 */
using System.Data.OleDb;

namespace InterfaceLib
{
    public interface ISave
    {
        void Save(OleDbConnection conn);
    }
}
