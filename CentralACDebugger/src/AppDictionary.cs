/*
 * Holds one process-wide string-to-string dictionary that any code can read, fill or replace
 * through the static Items property.
 */
using System.Collections.Generic;

namespace CentralACDebugger
{
    public class AppDictionary
    {
        /// <summary>
        /// 配置项列表
        /// </summary>
        private static Dictionary<string, string> _items = new Dictionary<string, string>();
        public static Dictionary<string, string> Items
        {
            get { return _items; }
            set { _items = value; }
        }
    }

}
