/*
 * Process-wide static registry of ProtocolMeta objects held in one dictionary. Keys come from
 * ProtUtil.GetKeyByProtTypeDevIdAndVersion, while the newest methods use the protocol type string
 * itself as a key in the same dictionary. The first object added under a key is kept, later adds
 * with that key are ignored, and lookups return null for unknown keys.
 */
using System;
using System.Collections.Generic;

namespace InterfaceLib
{
    public class ProtocolMetas
    {
        private static Dictionary<string, ProtocolMeta> _items =
            new Dictionary<string, ProtocolMeta>();

        private static Dictionary<string, ProtocolMeta> _newestItem =
    new Dictionary<string, ProtocolMeta>();

        public static ProtocolMeta GetProtocolMeta(String protType, String devId, String ver)
        {
            string key = ProtUtil.GetKeyByProtTypeDevIdAndVersion(protType, devId, ver);
            if (_items.ContainsKey(key))
            {
                return _items[key];
            }
            return null;
        }

        /// <summary>
        /// Takes an already composed key, such as one from ProtocolMeta.GetId.
        /// </summary>
        public static ProtocolMeta GetProtocolMeta(string key)
        {
            if (_items.ContainsKey(key))
            {
                return _items[key];
            }
            return null;
        }



        public static void AddProtocolMeta(String protType, String devId, String ver, ProtocolMeta parser)
        {
            string key = ProtUtil.GetKeyByProtTypeDevIdAndVersion(protType, devId, ver);
            if (!_items.ContainsKey(key))
            {
                _items.Add(key, parser);
            }
        }

        public static ProtocolMeta GetNewestProtocolMeta(String typeKey)
        {
            if (_items.ContainsKey(typeKey))
            {
                return _items[typeKey];
            }
            return null;
        }

        /// <summary>
        /// A second call for the same type keeps the first meta.
        /// </summary>
        public static void AddNewestProtocolMeta(String protType, ProtocolMeta parser)
        {
            if (!_items.ContainsKey(protType))
            {
                _items.Add(protType, parser);
            }
        }
    }
}
