/*
 * Points the base plugin manager at a protocol folder and loads plugins that implement IProtocol
 * from it.
 */
using InterfaceLib;

namespace ProtPluginMgr {
    public class ProtMgr : PluginMgrBase {
        public ProtMgr(InterfaceLib.IFactory parent) : base(parent) {
            // A relative path, so it resolves against the process working directory.
            this.SearchDir = @".\" +"plugin" +@"\" +"protocol";
        }

        public override void LoadPlugins() {
            DirectorySearcher.LoadPlugin(this.SearchDir, this.MgrPostfix, (IPluginFactory)this, typeof(IProtocol));
        }
    }
}
