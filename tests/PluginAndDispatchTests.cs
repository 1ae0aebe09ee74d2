/*
 * Tests plugin loading and protocol detection. LayOutPlugins copies built assemblies into a fresh
 * temporary plugin tree. CommObjectMgr is then checked for which factories it registers and for
 * how it resolves the dispatcher. ProtDispatcherEx reports a detected protocol through an event
 * raised from a later receive pass, so the dispatcher tests send the same frame repeatedly with
 * pauses and then wait on or check a flag.
 */
using System;
using System.IO;
using System.Threading;
using InterfaceLib;
using NullProtocol;
using PluginMgr;
using Xunit;

namespace CentralACDebugger.Tests
{
    public class PluginAndDispatchTests
    {
        /// <summary>The plugin folder as the program lays it out: plugin/*Mgr.dll and one sub-folder per kind.</summary>
        internal static string LayOutPlugins()
        {
            string bin = AppContext.BaseDirectory;
            // A GUID in the path gives each call its own tree, so tests cannot see each other's
            // files. Nothing deletes the tree afterwards.
            string root = Path.Combine(Path.GetTempPath(), "acdbg_" + Guid.NewGuid().ToString("N"), "plugin");
            // Copies the named files from the test output folder into root/sub. An empty sub puts
            // them directly in the plugin root.
            void Put(string sub, params string[] names)
            {
                string dir = Path.Combine(root, sub);
                Directory.CreateDirectory(dir);
                foreach (var n in names) File.Copy(Path.Combine(bin, n), Path.Combine(dir, n));
            }
            Put("", "PluginMgr.dll");
            Put("protocol", "ProtPluginMgr.dll", "NullProtocol.dll");
            Put("bus", "BusPluginMgr.dll", "Buses.dll");
            return root;
        }

        [Fact]
        public void CommObjectMgrRegistersEachFoldersProtocolsAndCreatesTheDispatcher()
        {
            string root = LayOutPlugins();
            // A companion config file and a native library beside the plugins are passed over.
            File.WriteAllText(Path.Combine(root, "protocol", "NullProtocol.dll.config"), "<configuration />");
            File.WriteAllBytes(Path.Combine(root, "protocol", "native.dll"), new byte[] { 0x4D, 0x5A, 0, 0 });
            var mgr = new CommObjectMgr { PluginDir = root };
            mgr.Initialize();

            Assert.Contains(mgr.FactoryCollection.Keys, k => k.IfType == "InterfaceLib.IProtocol" && k.InsType == "ProtDispatcherEx");
            Assert.Contains(mgr.FactoryCollection.Keys, k => k.IfType == "InterfaceLib.IProtocol" && k.InsType == "SerialBus");

            // As MWindow.InitNullProtocol asks for it, by the class name ProtocolConfig.xml gives.
            var config = new ProtocolConfig();
            ProtocolCfgHelper.Load(Path.Combine(AppContext.BaseDirectory, "ProtocolConfig.xml"), config);
            var disp = mgr.GetInstanceByIFAndImpl("InterfaceLib.IProtocol", config.GetImplClassName("NullProtocol"), "ProtDispatcherEx") as ProtDispatcherEx;
            Assert.NotNull(disp);
            // A lookup by the dispatcher's own class name returns the same object as the lookup
            // through the configured name.
            Assert.Same(disp, mgr.GetInstanceByIFAndImpl("InterfaceLib.IProtocol", "ProtDispatcherEx", "ProtDispatcherEx"));
            // An unknown implementation name yields null rather than an exception.
            Assert.Null(mgr.GetInstanceByIFAndImpl("InterfaceLib.IProtocol", "Missing", "x"));
        }

        [Fact]
        public void PluginsAreNotLoadedUnlessExactlyOneManagerSitsInThePluginFolder()
        {
            string root = LayOutPlugins();
            // A second *Mgr.dll in the root leaves FactoryCollection empty after Initialize.
            File.Copy(Path.Combine(root, "PluginMgr.dll"), Path.Combine(root, "OtherMgr.dll"));
            var mgr = new CommObjectMgr(root);
            mgr.Initialize();
            Assert.Empty(mgr.FactoryCollection);
        }

        [Fact]
        public void DispatcherDetectsCanAfterThreeGoodFramesInARow()
        {
            var disp = new ProtDispatcherEx();
            var detected = new ManualResetEventSlim();
            ProtocolIDGetEventArgs args = null;
            disp.ExProtocolIdGet += (s, e) => { args = e; detected.Set(); };

            byte[] frame = FrameTests.CanFrame(0x24, 0x01, 0x08, 0x10, 1, 2, 3, 4);
            // Up to ten sends, 50 ms apart, stopping once the event has fired; Wait(2000) also
            // allows for detection that fires after the last send.
            for (int i = 0; i < 10 && !detected.IsSet; i++)
            {
                disp.Recv(frame);
                Thread.Sleep(50);
            }

            Assert.True(detected.Wait(2000));
            Assert.Equal("CAN", args.ProtTypeName);
            Assert.Equal("*", args.ProtocolID);
            Assert.Equal(ProtocolType.PCan1, args.ProtType);
        }

        [Fact]
        public void DispatcherDoesNotDetectFramesWithBadChecksums()
        {
            var disp = new ProtDispatcherEx();
            bool detected = false;
            disp.ExProtocolIdGet += (s, e) => detected = true;
            byte[] frame = FrameTests.CanFrame(0x24, 0x01, 0x08, 0x10, 1, 2, 3, 4);
            // Flipping the low bit of byte 7 means five sends of the frame never raise the event.
            frame[7] ^= 1;
            for (int i = 0; i < 5; i++)
            {
                disp.Recv(frame);
                Thread.Sleep(50);
            }
            Assert.False(detected);
        }
    }
}
