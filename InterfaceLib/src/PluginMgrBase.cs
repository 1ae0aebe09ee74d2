/*
 * Base class for plugin managers. A subclass's LoadPlugins fills TypeCollection, for example
 * through RegisterType, which DirectorySearcher.LoadPlugin calls. Initialize then registers every
 * collected interface and type pair with the parent IFactory, naming this manager as the factory.
 * GetInstance looks up a pair and creates Namespace.TypeName from the stored assembly. It returns
 * the object only if it implements the requested interface. DirectorySearcher sets SearchDir and
 * MgrPostfix before it calls Initialize.
 */
using System.Collections.Generic;
using System.Reflection;

namespace InterfaceLib
{
    /// <summary>
    /// 工厂管理基类
    /// </summary>
    public abstract class PluginMgrBase : IPluginFactory, IModule
    {
        /// <summary>
        /// 上级工厂
        /// </summary>
        IFactory ParentMgr { get; set; }
        /// <summary>
        /// 加载插件
        /// </summary>
        public abstract void LoadPlugins();
        /// <summary>
        /// 工厂集合
        /// </summary>
        private Dictionary<FacKey, InterfaceAssemblyInfo> _typeCollection = new Dictionary<FacKey, InterfaceAssemblyInfo>();
        public Dictionary<FacKey, InterfaceAssemblyInfo> TypeCollection
        {
            get { return _typeCollection; }
            set { _typeCollection = value; }
        }
        /// <summary>
        /// 工厂搜索的目录
        /// </summary>
        public string SearchDir{ get; set;}
        /// <summary>
        /// 搜索目录的mgr后缀
        /// </summary>
        protected string _mgrPostfix = "Mgr";
        public string MgrPostfix { get { return _mgrPostfix; } set { _mgrPostfix = value; } }
        /// <summary>
        /// 构造PluginMgrBase
        /// </summary>
        /// <param name="parent"></param>
        public PluginMgrBase(IFactory parent)
        {
            ParentMgr = parent;
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="ifType"></param>
        /// <param name="instType"></param>
        /// <returns></returns>
        public object GetInstance(string ifType, string instType)
        {
            // FacKey is a struct, so default equality compares both strings, and a key built from
            // equal strings finds the stored entry.
            FacKey facKey = new FacKey();
            facKey.IfType = ifType;
            facKey.InsType = instType;
            //如果包含，首先查找当前工厂集合
            if (TypeCollection.ContainsKey(facKey))
            {
                var assembly = TypeCollection[facKey];
                // The type name is rebuilt as namespace plus "." plus the simple name, matching
                // what LoadPlugin registers.
                var obj = assembly.Assembly.CreateInstance(assembly.Namespce + "." + instType.ToString());
                if (obj.GetType().GetInterface(ifType) != null)
                {
                    return obj;
                }
            }
            return null;
        }
        /// <summary>
        /// 注册类型
        /// </summary>
        /// <param name="ifType"></param>
        /// <param name="insType"></param>
        /// <param name="nameSpace"></param>
        /// <param name="assembly"></param>
        public void RegisterType(string ifType, string insType, string nameSpace, Assembly assembly)
        {
            FacKey facKey = new FacKey();
            facKey.IfType = ifType;
            facKey.InsType = insType;
            InterfaceAssemblyInfo instInfo = new InterfaceAssemblyInfo();
            instInfo.Assembly = assembly;
            instInfo.Namespce = nameSpace;
            // Registering the same interface and type pair twice makes Dictionary.Add throw
            // ArgumentException.
            TypeCollection.Add(facKey, instInfo);
        }

        public void Initialize()
        {
            // Plugins must be loaded first, because only the keys present when the loop runs reach
            // the parent.
            LoadPlugins();

            foreach (var keyValue in TypeCollection.Keys)
            {
                ParentMgr.RegisterFactory(keyValue.IfType, keyValue.InsType, this);
            }
        }
    }
}
