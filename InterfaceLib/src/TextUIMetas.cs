/*
 * Static registry mapping a system id to its TextUIMeta; the first entry for an id is kept, later
 * adds are ignored, and unknown ids give null.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    public class TextUIMetas
    {
        public static void AddTextUIInfo(string systemId, TextUIMeta uiInfo)
        {
            if (!_ipDevTextUIs.ContainsKey(systemId))
            {
                _ipDevTextUIs.Add(systemId, uiInfo);
            }
        }

        public static TextUIMeta GetTextUIInfo(string systemId)
        {
            if (_ipDevTextUIs.ContainsKey(systemId))
            {
                return _ipDevTextUIs[systemId];
            }

            return null;
        }

        private static Dictionary<string, TextUIMeta> _ipDevTextUIs
                        = new Dictionary<string, TextUIMeta>();
    }
}
