/*
 * Top-level plugin registry. FactoryCollection maps FacKey to per-plugin factories, and objects
 * are obtained by an interface-type and implementation-type pair. PluginDir and MgrPostfix are
 * settings it carries.
 */
using System;
using System.Collections.Generic;

namespace InterfaceLib
{
    public interface IFactory
    {
        Dictionary<FacKey, IPluginFactory> FactoryCollection
        {
            get;
            set;
        }

        String PluginDir
        {
            get;
            set;
        }

        String MgrPostfix
        {
            get;
            set;
        }

        /// <summary>
        /// Also takes an id, while the singleton variant takes only the type pair.
        /// </summary>
        Object GetInstanceByIFAndImpl(String ifType, String insType, String id);

        Object GetSingletonInstanceByIFAndImpl(String ifType, String insType);

        void RegisterFactory(String ifType, String insType, IPluginFactory factory);
    }
}
