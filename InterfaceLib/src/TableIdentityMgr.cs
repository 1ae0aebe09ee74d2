/*
 * Hands out integer identities from static counters: one counter per table name and one shared
 * counter.
 */
using System;
using System.Collections.Generic;

namespace InterfaceLib
{
    public class TableIdentityMgr
    {
        // Db Schema Data
        private static Dictionary<string, int> _tablesIdentity = new Dictionary<string, int>();
        private static int _identity = 0;


        /// <summary>
        /// The first call for a table name returns 0, then 1, 2 and so on.
        /// </summary>
        public static int GetTabelIdentity(String tableName)
        {
            if (!_tablesIdentity.ContainsKey(tableName))
            {
                _tablesIdentity[tableName] = 0;
            }
            else
            {
                _tablesIdentity[tableName] = ++_tablesIdentity[tableName];
            }
            return _tablesIdentity[tableName];
        }

        public static int GetTabelIdentity()
        {
            // The shared counter is incremented first, so its first value is 1.
            return ++_identity;
        }
    }
}
