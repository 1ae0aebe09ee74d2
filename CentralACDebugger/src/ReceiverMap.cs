/*
 * Keeps IProtocol receivers by string name and exposes them through an indexer and a count.
 */
using System.Collections.Generic;

using InterfaceLib;

namespace CentralACDebugger
{
    public class ReceiverMap
    {
        protected Dictionary<string, IProtocol> _receiverMap = new Dictionary<string, IProtocol>();

        public IProtocol this[string key]
        {
            get
            {
                // Reading a name that was never set throws KeyNotFoundException.
                return this._receiverMap[key];
            }
            set
            {
                // Setting a name adds an entry or replaces the existing one, so duplicates never
                // throw.
                this._receiverMap[key] = value;
            }
        }

        public int Count
        {
            get
            {
                return this._receiverMap.Count;
            }
        }
    }
}
