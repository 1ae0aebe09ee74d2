/*
 * Plain settable properties for one table column. UnitDatabaseTableMeta reads ParamIndex and fills
 * in Name and ParameterizedName while it builds SQL.
 */
namespace InterfaceLib
{
    public class ColumnMeta
    {
        public int ParamIndex
        {
            get;
            set;
        }

        public bool IsTopSecret
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string ParameterizedName
        {
            get;
            set;
        }
    }
}
