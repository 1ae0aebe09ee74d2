/*
 * Holds one grid column's display position, name and parameter metadata.
 */
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;






namespace CentralACDebugger
{
	public struct ColumnInfo
	{
	    public int DispIndex { get; set; }

	    public string Name { get; set; }

        public ParamItemMeta Meta { get; set; }
	}
}
