/*
 * Keeps a static, process-wide map from device id to category string.
 */
using System.Collections.Generic;


namespace CentralACDebugger{
	public class DevIdMgr
	{
		private static Dictionary<int, string> _devIdNames = new Dictionary<int, string>();
		
		public static void Add(int id, string catagory)
		{
			_devIdNames[id] = catagory;
		}
		public static string GetDevCatagory(int id)
		{
			// An unknown id gives string.Empty instead of throwing, and Add overwrites any
			// existing entry for an id.
			if(_devIdNames.ContainsKey(id))
				return _devIdNames[id];
			return string.Empty;
		}
	}

	

}
