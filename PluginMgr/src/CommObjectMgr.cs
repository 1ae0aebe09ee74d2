/*
 * Creates plugin objects through factories registered under an interface-type and
 * implementation-type pair, and caches each created object under a caller-chosen id. Initialize
 * scans the plugin directory and passes each subdirectory to DirectorySearcher with this manager,
 * so that loading can reach RegisterFactory. The Get methods then read the shared factory and
 * instance dictionaries.
 */
using System.Collections.Generic;
using InterfaceLib;
using System.IO;

namespace PluginMgr
{
    public class CommObjectMgr:IFactory,IModule

    {
        #region Field & Property Define

        /// <summary>
        /// Keys are matched by FacKey's own equality, since a fresh FacKey is built for every
        /// lookup.
        /// </summary>
        private Dictionary<FacKey, IPluginFactory> _factoryCollection = new Dictionary<FacKey, IPluginFactory>();

        public Dictionary<FacKey, IPluginFactory> FactoryCollection
        {
            get { return _factoryCollection; }
            set { _factoryCollection = value; }
        }

        private Dictionary<string, object> _instanceCollection = new Dictionary<string, object>();
        /// <summary>
        /// Relative path, resolved against the process's current working directory.
        /// </summary>
        private string _pluginDir = ".\\plugin";
        private string _mgrPostfix = "Mgr.dll";
        public string PluginDir
        {
            get { return _pluginDir; }
            set { _pluginDir = value; }
        }
        public string MgrPostfix
        {
            get { return _mgrPostfix; }
            set { _mgrPostfix = value; }
        }


        public Dictionary<string, object> InstanceCollection
        {
            get { return _instanceCollection; }
            set { _instanceCollection = value; }
        }

        #endregion

        public CommObjectMgr()
        {
        }

        public CommObjectMgr(string dirName)
        {
            _pluginDir = dirName;
            
        }

        #region Common Method

        public  object GetInstanceByIFAndImpl(string ifType, string insType,string id)
        {
            // A cached id is returned without checking that its type names match this call's.
            if (InstanceCollection.ContainsKey(id))
            {
                return InstanceCollection[id];
            }
            FacKey key = new FacKey();
            key.IfType = ifType;
            key.InsType = insType;
            if (FactoryCollection.ContainsKey(key))
            {
                object obj = FactoryCollection[key].GetInstance(key.IfType, key.InsType);
                InstanceCollection.Add(id, obj);
                return obj;
            }
            // Nothing is cached when no factory matches, so a later call can still succeed after
            // registration.
            return null;
        }

        public object GetSingletonInstanceByIFAndImpl(string ifType, string insType)
        {
            // For insType "Foo" and ifType "ILog" the id is "Foo_ILog_Single", so repeat calls
            // return the first cached object.
            return GetInstanceByIFAndImpl(ifType, insType, insType + "_" + ifType + "_Single");
        }

        #endregion

        #region Factory Define

        public void RegisterFactory(string ifType, string insType, IPluginFactory factory)
        {
            FacKey key = new FacKey();
            key.IfType = ifType;
            key.InsType = insType;
            // Dictionary.Add throws if an equal key is already registered.
            FactoryCollection.Add(key, factory);
        }

        #endregion
        #region Initialize

        public void Initialize()
        {
            // Directory.GetFiles throws if PluginDir does not exist; the search covers only the
            // top level.
            string[] files = Directory.GetFiles(PluginDir,"*" + MgrPostfix);
            string[] dirs = Directory.GetDirectories(PluginDir);
            // Subdirectories are loaded only when exactly one matching manager file is found.
            if (files.Length == 1)
            {
                foreach (string dir in dirs)
                {
                    DirectorySearcher.LoadMgrEx(dir, MgrPostfix, this);
                }
            }
        }

        #endregion
    }
}
