/*
 * Extends DataPaneMetaBase with a settable set of int item indices to display. The registration
 * flag passes straight to the base constructor.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    public class LeftDataPaneMeta : DataPaneMetaBase
    {
        protected HashSet<int> _items = new HashSet<int>();
        public LeftDataPaneMeta(bool isRegisterd) : base(isRegisterd)
        { }
        /// <summary>
        /// 显示的数据项内容
        /// </summary>
        public HashSet<int> DispItems
        {
            get { return _items; }
            set { _items = value; }
        }

    }
}
