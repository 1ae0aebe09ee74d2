/*
 * Sets the base plugin manager to search the bus plugin folder and loads the IProtocol
 * implementations found there.
 */
using InterfaceLib;

namespace BusPluginMgr
{
    public class BusMgr : PluginMgrBase
    {
        public BusMgr(IFactory parent)
            :base(parent)
        {
            // This relative path resolves against the process's current working directory, not the
            // executable's folder.
            SearchDir = ".\\plugin\\bus";
        }
        public override void LoadPlugins()
        {
            DirectorySearcher.LoadPlugin(SearchDir,//SearchDirectory
                MgrPostfix,//KeyName
                this,//Factory
                typeof(IProtocol));//Interface type
        }
    }
}
