/*
 * A process-wide registry of debug-page controls keyed by system id. Controls are added under a
 * base id. A lookup receives a longer id, removes its last underscore-separated part, and then
 * searches for the result.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace InterfaceLib
{
    public class DebugPageContents
    {
        static Dictionary<string, UserControl> _ipDevTextUIs = new Dictionary<string, UserControl>();

        /// <summary>
        /// Set by the program when the debug page opens for a cooling-only unit.
        /// </summary>
        public static bool _iscold;

        public static void AddPageContent(string systemId, UserControl uiInfo)
        {
            // Dictionary.Add throws if the system id is already present, so each id can be added
            // only once.
            _ipDevTextUIs.Add(systemId, uiInfo);
        }

        public static UserControl GetPageContent(string systemId)
        {
           // The id is cut at its last underscore. Example: "A_B_3" is looked up as "A_B". An id
           // with no underscore makes Substring throw, because LastIndexOf returns -1.
           string sysID1= systemId.Substring(0,systemId.LastIndexOf("_"));
            if (_ipDevTextUIs.ContainsKey(sysID1))
            {
                return _ipDevTextUIs[sysID1];
            }
            return null;
        }

        public static bool ContainsKey(string key)
        {
            // Unlike GetPageContent, this checks the exact key with nothing removed.
            return _ipDevTextUIs.ContainsKey(key);
        }
    }
}
