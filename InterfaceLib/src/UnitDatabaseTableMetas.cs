/*
 * Keeps a process-wide registry of unit table metadata. Entries are keyed either by a string the
 * caller supplies or by the key ProtUtil builds from protocol type, device id and version. Lookups
 * return null for unknown keys.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    public class UnitDatabaseTableMetas
    {
        public static UnitDatabaseTableMeta GetDatabaseTableMeta(string protType, string devId, string ver)
        {
            string keyId = ProtUtil.GetKeyByProtTypeDevIdAndVersion(protType, devId, ver);
            if (_items.ContainsKey(keyId))
            {
                return _items[keyId];
            }

            return null;
        }

        public static UnitDatabaseTableMeta GetDatabaseTableMeta(string key)
        {
            if (_items.ContainsKey(key))
            {
                return _items[key];
            }
            return null;
        }

        public static void AddDatabaseTableMeta(string protType, string devId, string ver, UnitDatabaseTableMeta tableMeta)
        {
            string keyId = ProtUtil.GetKeyByProtTypeDevIdAndVersion(protType, devId, ver);
            // The first entry added under a key is kept; later adds with the same key are ignored.
            if (!_items.ContainsKey(keyId))
            {
                _items.Add(keyId, tableMeta);
            }
        }

        public static void AddDatabaseTableMeta(string keyId, UnitDatabaseTableMeta tableMeta)
        {
            if (!_items.ContainsKey(keyId))
            {
                _items.Add(keyId, tableMeta);
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by callers alter the registry itself.
        /// </summary>
        public static Dictionary<string, UnitDatabaseTableMeta> GetAllItems()
        {
            return _items;
        }

        private static Dictionary<string, UnitDatabaseTableMeta> _items = new Dictionary<string, UnitDatabaseTableMeta>();
    }
}
