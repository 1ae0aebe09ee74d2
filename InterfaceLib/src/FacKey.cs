namespace InterfaceLib
{
    /// <summary>
    /// 工厂搜索键
    /// </summary>
    public struct FacKey
    {
        /// <summary>
        /// 接口类型
        /// </summary>
        public string IfType { get; set; }
        /// <summary>
        /// 继承了接口类型的可实例化类型
        /// </summary>
        public string InsType { get; set; }
    }
}
