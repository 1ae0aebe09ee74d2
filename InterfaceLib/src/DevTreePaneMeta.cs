using System.Windows;

namespace InterfaceLib
{
    /// <summary>
    /// 设备列表面板信息
    /// </summary>
    public class DevTreePaneMeta
    {
        /// <summary>
        /// 为设备列表面板是否显示
        /// </summary>
        public Visibility Visibility
        {
            get;
            set;
        }
    }
}
