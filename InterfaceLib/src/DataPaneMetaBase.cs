/*
 * Holds the descriptive data for a data pane: a header, its WPF visibility, a key, and two sets of
 * device addresses. The registration flag is set only by the constructor and is left for
 * subclasses to read.
 */
using System.Collections.Generic;
using System.Windows;

namespace InterfaceLib
{
    public class DataPaneMetaBase
    {
        protected bool _isRegistered;

        public string Header { get; set; }
        public Visibility Visibility { get; set; }

        public string MetaKey { get; set; }

        /// <summary>
        /// HashSet removes duplicates, so adding the same address twice keeps one entry. Both sets
        /// can also be replaced as a whole through their setters.
        /// </summary>
        private HashSet<int> _devAddrs = new HashSet<int>();

        public HashSet<int> DevAddrs
        {
            get { return _devAddrs; }
            set { _devAddrs = value; }
        }

        private HashSet<int> _devCurveAddrs = new HashSet<int>();

        public HashSet<int> DevCurveAddrs
        {
            get { return _devCurveAddrs; }
            set { _devCurveAddrs = value; }
        }

        public DataPaneMetaBase(bool isRegistered)
        {
            _isRegistered = isRegistered;
        }
    }
}
