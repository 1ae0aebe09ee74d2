/*
 * Holds process-wide mutable state as public static fields. FlagClass keeps test-stage status
 * flags, four-slot frequency and valve flag arrays, an endpoint and a reliability message list.
 * TestDebug keeps debug toggles and integer settings. Nothing in these classes locks, so every
 * reader sees whatever value was written last.
 */
using System.Collections.Generic;
using WpfPelriDex;
using System.Net;

namespace CentralACDebugger
{
    public static class FlagClass
    {
        public static bool _flagconditionsta = false;
        public static bool _flaghighvoltagesta = false;
        public static bool _flaglowvoltagesta = false;
        public static bool _flagfancapacityboxsta = false;
        public static bool _flaginitcapabilitysta = false;
        public static bool _flagoncecapabilitysta = false;
        public static bool _flagtwicecapabilitysta = false;
        public static bool _flagtriplecapabilitysta = false;
        public static bool _flagfourthcapabilitysta = false;
        public static bool _flagcapabilitymax = false;
        /// <summary>
        /// Each four-element array starts all false, and Tool.ClearGroup(bool[]) can reset it in
        /// place without replacing the instance other code refers to.
        /// </summary>
        public static bool[] _flagcompressorfrequencysta = new bool[4];     
        public static bool[] _flagfanfrequencysta = new bool[4];
        public static bool _flagisdecompressorfrequency;
        public static int _flaglasttimecompressorfrequency = 0;
        public static bool[] _flagovercoldEXVsta = new bool[4];
        public static bool[] _flagheatEXVMinsta = new bool[4];
        /// <summary>
        /// _ip stays null and _port stays 0 until other code assigns them.
        /// </summary>
        public static IPAddress _ip;
        public static int _port;
        public static bool _flagtest = false;
        /// <summary>
        /// Created once when the type initializes, so every user of _reliabilitylist works on the
        /// same list instance.
        /// </summary>
        public static List<string> _reliabilitylist = new List<string>();
        public static bool _flagcondition = false;
        public static bool _flagsuspend = false;//暂停测试，跳出当前测试检查
        public static bool _flagstop = false;//停止测试，跳出所有测试检查
    }
    public static class TestDebug
    {
        /// <summary>
        /// Each integer here starts at the number that ends its name (300 or 420); nothing in these
        /// classes ties that number to a unit.
        /// </summary>
        public static int _debugcondition5min300=300;
        public static bool _debugoilfrost = false;
        public static bool _debugconditionsta = false;
        public static bool _debugfancapacityboxsta = false;
        public static int _debugfancapacitybox5min300=300;
        public static bool _debuginitsta = false;
        public static int _debuginit5min300=300;
        public static int _debugonce7min420=420;
        public static int _debugtwice7min420=420;
        public static int _debugtriple7min420=420;
        public static int _debugfourth7min420=420;  
    }
}
