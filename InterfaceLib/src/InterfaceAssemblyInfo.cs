using System.Reflection;

namespace InterfaceLib
{
    /// <summary>
    /// 工厂实例信息
    /// </summary>
    public struct InterfaceAssemblyInfo
    {
        /// <summary>
        /// 设备或者Converter的命名空间
        /// </summary>
        public string Namespce { get; set; }
        /// <summary>
        /// Converter的程序集
        /// </summary>
        public Assembly Assembly { get; set; }
    }
}
