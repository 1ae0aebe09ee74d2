/*
 * Per-plugin factory. RegisterType records an interface and implementation pair with its namespace
 * and assembly in TypeCollection, keyed by FacKey, and GetInstance returns an object for that
 * pair.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace InterfaceLib
{
    public interface IPluginFactory
    {
        Dictionary<FacKey, InterfaceAssemblyInfo> TypeCollection
        {
            get;
            set;
        }

        String SearchDir
        {
            get;
            set;
        }

        String MgrPostfix
        {
            get;
            set;
        }

        Object GetInstance(String ifType, String instType);

        void RegisterType(string ifType, string insType, string nameSpace, Assembly assembly);
    }
}
