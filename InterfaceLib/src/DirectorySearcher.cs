/*
 * Scans the files of one directory and loads assemblies through reflection. LoadPlugin skips files
 * whose path contains the manager search name. It loads every other .dll and registers each type
 * that implements the given interface with the plugin factory. LoadMgr and LoadMgrEx take the
 * first .dll whose path does contain the search name. In it they create each IPluginFactory type,
 * passing the IFactory to its constructor. If that type is also an IModule, they set its search
 * directory and call Initialize, and LoadMgrEx also sets MgrPostfix to the search name.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;

namespace InterfaceLib
{
    /// <summary>
    /// 目录搜索
    /// </summary>
    public class DirectorySearcher
    {
        /// <summary>
        /// 载入插件程序集信息
        /// </summary>
        /// <param name="dirName"></param>
        /// <param name="mgrSearchName"></param>
        /// <param name="pluginFactory"></param>
        /// <param name="ifType"></param>
        public static void LoadPlugin(string dirName, string mgrSearchName, IPluginFactory pluginFactory, Type ifType)
        {
            // Directory.GetFiles returns paths that include dirName, so the Contains tests below
            // also see the directory part of each path.
            foreach (string dllPath in Directory.GetFiles(dirName))
            {
                // The manager name is a plain substring test; the file must end in ".dll", and
                // one that is no assembly (a native library) is passed over.
                if (!dllPath.Contains(mgrSearchName) && dllPath.EndsWith(".dll"))
                {
                    Assembly asm;
                    try
                    {
                        asm = System.Reflection.Assembly.LoadFrom(dllPath);
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }
                    // Only BadImageFormatException from loading is caught. An exception from
                    // GetTypes is not caught and ends the whole scan.
                    var typesInAsm = asm.GetTypes();
                    for (int i = 0; i < typesInAsm.Length; i++)
                    {
                        // The interface is matched by the full name from Type.ToString(). The same
                        // full name becomes the registration key, so PluginMgrBase.GetInstance
                        // checks against the same string.
                        if (typesInAsm[i].GetInterface(ifType.ToString()) != null)
                        {
                            pluginFactory.RegisterType(ifType.ToString(), typesInAsm[i].Name, typesInAsm[i].Namespace, asm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 载入PluginMgr.dll
        /// </summary>
        /// <param name="dirName"></param>
        /// <param name="mgrSearchName"></param>
        /// <param name="pluginFactorys"></param>
        public static void LoadMgr(string dirName, string mgrSearchName, IFactory pluginFactorys)
        {
            foreach (string dllPath in Directory.GetFiles(dirName))
            {
                if (dllPath.Contains(mgrSearchName) && dllPath.EndsWith(".dll"))
                {
                    var asm = System.Reflection.Assembly.LoadFrom(dllPath);
                    var typesInAsm = asm.GetTypes();
                    foreach (var type in typesInAsm)
                    {
                        // Here interfaces are matched by simple name, unlike the full-name test in
                        // LoadPlugin.
                        if (type.GetInterface("IPluginFactory") != null)
                        {
                            // pluginFactorys is the only constructor argument, so a factory type
                            // needs a constructor that accepts that IFactory.
                            var dog = asm.CreateInstance(type.ToString(),
                                false, BindingFlags.Default, null, new object[] { pluginFactorys }, null, null);
                            // A factory that is not also an IModule is created but is neither
                            // configured nor initialized.
                            if (type.GetInterface("IModule") != null)
                            {
                                (dog as IPluginFactory).SearchDir = dirName;
                                (dog as IModule).Initialize();
                            }
                        }
                    }
                    // Only the first matching .dll is processed, in the order GetFiles returns
                    // them.
                    break;
                }
            }
        }

        /// <summary>
        /// 载入PluginMgr.dll
        /// </summary>
        /// <param name="dirName"></param>
        /// <param name="mgrSearchName"></param>
        /// <param name="pluginFactorys"></param>
        public static void LoadMgrEx(string dirName, string mgrSearchName, IFactory pluginFactorys)
        {
            foreach (string dllPath in Directory.GetFiles(dirName))
            {
                if (dllPath.Contains(mgrSearchName) && dllPath.EndsWith(".dll"))
                {
                    var asm = System.Reflection.Assembly.LoadFrom(dllPath);
                    var typesInAsm = asm.GetTypes();
                    foreach (var type in typesInAsm)
                    {
                        if (type.GetInterface("IPluginFactory") != null)
                        {
                            var dog = asm.CreateInstance(type.ToString(),
                                false, BindingFlags.Default, null, new object[] { pluginFactorys }, null, null);
                            if (type.GetInterface("IModule") != null)
                            {
                                (dog as IPluginFactory).SearchDir = dirName;
                                (dog as IPluginFactory).MgrPostfix = mgrSearchName;
                                (dog as IModule).Initialize();
                            }
                        }
                    }
                    break;
                }
            }
        }
    }
}
