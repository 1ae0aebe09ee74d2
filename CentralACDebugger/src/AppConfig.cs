/*
 * Holds program-wide settings as static members of AppConfig, filled once by its static
 * constructor from the executable's appSettings, a communication-settings loader and a protocol
 * XML file beside the executable. LocaleInfo supplies the culture names and unit-system codes that
 * LanguageId and UnitsId are compared with. The first access to any AppConfig member triggers the
 * whole load, so a missing or malformed setting fails there. Within AppConfig only
 * SetNoFirstStartup writes back to the configuration; other setters change memory alone.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

using System.Windows.Media;

using System.IO;

/*【本类中存放程序层面的变量】*/
namespace CentralACDebugger
{
    /// <summary>
    /// Has no instance state; every member is static, with a private field behind each public
    /// getter and no setter, so the values cannot be changed from outside.
    /// </summary>
    public struct LocaleInfo
    {
        /// <summary>
        /// 简体中文
        /// </summary>
        private static string _chsId = "zh-CN";

        /// <summary>
        /// 获取简体中文的存储字段
        /// </summary>
        public static string ChsId
        {
            get { return LocaleInfo._chsId; }
        }

        /// <summary>
        /// 英语
        /// </summary>
        private static string _engId = "en-US";

        /// <summary>
        /// 获取英语的存储字段
        /// </summary>
        public static string EngId
        {
            get { return LocaleInfo._engId; }
        }

        /// <summary>
        /// 德语
        /// </summary>
        private static string _gerId = "de-DE";

        /// <summary>
        /// 获取德语的存储字段
        /// </summary>
        public static string GerId
        {
            get { return LocaleInfo._gerId; }
        }

        /// <summary>
        /// 西班牙语
        /// </summary>
        private static string _spaId = "es-ES";

        /// <summary>
        /// 获取西班牙语的存储字段
        /// </summary>
        public static string SpaId
        {
            get { return LocaleInfo._spaId; }
        }

        /// <summary>
        /// 意大利语
        /// </summary>
        private static string _itaId = "it-IT";

        /// <summary>
        /// 获取意大利语的存储字段
        /// </summary>
        public static string ItaId
        {
            get { return LocaleInfo._itaId; }
        }

        /// <summary>
        /// 葡萄牙语
        /// </summary>
        private static string _porId = "pt-PT";

        /// <summary>
        /// 获取葡萄牙语的存储字段
        /// </summary>
        public static string PorId
        {
            get { return LocaleInfo._porId; }
        }

        /// <summary>
        /// 俄语
        /// </summary>
        private static string _rusId = "ru-RU";

        /// <summary>
        /// 获取俄语的存储字段
        /// </summary>
        public static string RusId
        {
            get { return LocaleInfo._rusId; }
        }

        /// <summary>
        /// 土耳其
        /// </summary>
        private static string _turId = "tr-TR";

        /// <summary>
        /// 获取土耳其语的存储字段
        /// </summary> 
        public static string TurId
        {
            get { return LocaleInfo._turId; }
        }

        /// <summary>
        /// 法语
        /// </summary>
        private static string _freId = "fr-FR";

        /// <summary>
        /// 获取法语的存储字段
        /// </summary>
        public static string FreId
        {
            get { return LocaleInfo._freId; }
        }

        /// <summary>
        /// 繁体中文
        /// </summary>
        private static string _chtId = "zh-TW";

        /// <summary>
        /// 获取繁体中文的存储字段
        /// </summary>
        public static string ChtId
        {
            get { return LocaleInfo._chtId; }
        }

        /// <summary>
        /// MS
        /// </summary>
        private static string _msId = "MS";

        /// <summary>
        /// 获取国标单位制存储字段
        /// </summary>
        public static string MSId
        {
            get { return LocaleInfo._msId; }
        }

        /// <summary>
        /// IS
        /// </summary>
        private static string _isId = "IS";

        /// <summary>
        /// 获取美制单位制的存储字段
        /// </summary>
        public static string ISId
        {
            get { return LocaleInfo._isId; }
        }
      
    }

    public class AppConfig
    {
        /// <summary>
        /// 通讯参数
        /// </summary>
        private static CommunicationSetting _commSettings = new CommunicationSetting();
        /// <summary>
        /// Replaced in the static constructor by whatever CommSettingHelper.LoadCommSettings
        /// returns, so the instance created by the field initializer is discarded.
        /// </summary>
        public static CommunicationSetting CommunicationSettings
        {
            get { return _commSettings; }
            set { _commSettings = value; }
        }

        /// <summary>
        /// 曲线颜色
        /// </summary>
        private static List<Color> _curveColors = new List<Color>();
        /// <summary>
        /// Filled in LoadOtherConfig with one color per curve in index order, so CurveColors[i]
        /// belongs to curve i; the setter swaps the whole list.
        /// </summary>
        public static List<Color> CurveColors
        {
            get { return _curveColors; }
            set { _curveColors = value; }
        }

        /// <summary>
        /// 画布背景
        /// </summary>
        public static Color CanvasBackground { get; set; }

        /// <summary>
        /// 是否进行过协议的识别
        /// </summary>
        public static bool HasAutoProtocolDetected { get; set; }

        /// <summary>
        /// 当前协议类型
        /// </summary>
        public static ProtocolSummary _currentProtocol = new ProtocolSummary();
        /// <summary>
        /// 当前协议
        /// </summary>
        public static ProtocolSummary CurrentProtocol
        {
            // The public field _currentProtocol and this property expose the same object;
            // LoadOtherConfig sets Type, Id and Version on it instead of assigning a new instance.
            get { return AppConfig._currentProtocol; }
            set { AppConfig._currentProtocol = value; }
        }

        /// <summary>
        /// 机型系列
        /// </summary>
        public static int MachineStyleId { get; set; }

        /// <summary>
        /// 语言标志
        /// </summary>
        public static string LanguageId { get; set; }

        /// <summary>
        /// 注册码
        /// </summary>
        public static string RegisterCode { get; set; }

        /// <summary>
        /// 单位制
        /// </summary>
        public static string UnitsId { get; set; }

        /// <summary>
        /// 数据目录
        /// </summary>
        public static string DataDir { get; set; }

        /// <summary>
        /// 存储数据的基目录
        /// </summary>
        public static string DatabaseBaseDir { get; set; }

        /// <summary>
        /// 是否已解密
        /// </summary>
        private static bool _isDecrypted = false;
        public static bool IsDecrypted
        {
            get { return _isDecrypted; }
            set { _isDecrypted = value; }
        }

        /// <summary>
        /// 曲线刷新/保存采样时间
        /// </summary>
        private static int _curveAndSaveSampleTimeInterval = 3;
        /// <summary>
        /// The defaults on these interval fields only hold until LoadOtherConfig, which reads all
        /// three from required settings and overwrites them.
        /// </summary>
        public static int CurveAndSaveSampleTimeInterval
        {
            get { return _curveAndSaveSampleTimeInterval; }
            set { _curveAndSaveSampleTimeInterval = value; }
        }

        /// <summary>
        /// 数据库存储数据采样时间
        /// </summary>
        private static int _curveDBSampleInterval = 1;
        public static int CurveDBSampleInterval
        {
            get { return _curveDBSampleInterval; }
            set { _curveDBSampleInterval = value; }
        }

        /// <summary>
        /// 设备通讯空闲时间
        /// </summary>
        private static int _devIdleTimeInterval = 60;
        public static int DevIdleTimeInterval
        {
            get { return _devIdleTimeInterval; }
            set { _devIdleTimeInterval = value; }
        }

        /// <summary>
        /// 回放速度
        /// </summary>
        private static List<int> _playbackTimeInterval = new List<int>();
        /// <summary>
        /// LoadOtherConfig appends to this list without clearing it; since that runs once in the
        /// static constructor, the list holds exactly the configured values unless a caller adds
        /// more.
        /// </summary>
        public static List<int> PlaybackTimeInterval
        {
            get { return _playbackTimeInterval; }
            set { _playbackTimeInterval = value; }
        }

        /// <summary>
        /// 第一次启动
        /// </summary>
        private static bool _isFirstStartup = true;
        public static bool IsFirstStartup
        {
            get { return _isFirstStartup; }
            set { _isFirstStartup = value; }
        }

        /// <summary>
        /// 无逻辑卡模式
        /// </summary>
        private static bool _isNoCard = true;
        public static bool IsNoCard
        {
            get { return _isNoCard; }
            set { _isNoCard = value; }
        }

        /// <summary>
        /// 程序路径
        /// </summary>
        private static string _executableFilePath;
        public static string ExecutableFilePath
        {
            // Set once in the static constructor to the directory of the running process's main
            // module; paths are built from it by appending a backslash or with Path.Combine.
            get { return _executableFilePath; }
        }

        /// <summary>
        /// 默认转换器
        /// </summary>
        protected static ConvertorInfo _convertorInfo = new ConvertorInfo();
        /// <summary>
        /// Configured from settings only when the optional selectedRef key exists; otherwise the
        /// ConvertorInfo built by the field initializer keeps its own defaults.
        /// </summary>
        public static ConvertorInfo ConvertingInfo
        {
            get { return _convertorInfo; }
            set { _convertorInfo = value; }
        }

        /// <summary>
        /// 布尔控制连续发送最大次数
        /// </summary>
        private static int _boolTimes = 50;
        /// <summary>
        /// Not read from configuration anywhere in this class, so it stays 50 unless code assigns
        /// it.
        /// </summary>
        public static int BoolTimes
        {
            get { return _boolTimes; }
            set { _boolTimes = value; }
        }

        /// <summary>
        /// Static field initializers, including the key-name fields declared further down, run in
        /// textual order before this body, so every key string and _protocolConfigInfo exist when
        /// the loaders use them. The executable path is set first because both loaders build paths
        /// from it. Any exception here becomes a TypeInitializationException on first use of
        /// AppConfig.
        /// </summary>
        static AppConfig()
        {
            _executableFilePath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            _commSettings = CommSettingHelper.LoadCommSettings();

            LoadOtherConfig();

            LoadProtocolConfig();

        }


        private static string _hasProtocolAutoDetectedKey  = "hasProtocolAutoDetected";
        private static string _currentProtTypeKey          = "currentProtocol";
        private static readonly string _languageId   = "languageId";
        private static readonly string _unitsId      = "units";
        private static readonly string _curveColorPrefix   = "curve";

        /// <summary>
        /// 其他设置，如曲线颜色设置等
        /// </summary>
        private static void LoadOtherConfig()
        {
            // ConfigurationUserLevel.None reads the application's own config file, not a per-user
            // one; a key absent from it makes the indexer return null, so each unguarded .Value
            // access below throws.
            AppSettingsSection appSection = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings;

            HasAutoProtocolDetected = Convert.ToBoolean(appSection.Settings[_hasProtocolAutoDetectedKey].Value);

            // The value must hold at least three underscore-separated parts: A_B_C sets Type A, Id
            // B and Version C, extra parts are ignored, and fewer than three raise
            // IndexOutOfRangeException.
            string[] protocol = appSection.Settings[_currentProtTypeKey].Value.Split('_');
            CurrentProtocol.Type = protocol[0];
            CurrentProtocol.Id = protocol[1];
            CurrentProtocol.Version = protocol[2];        

            // LanguageId and UnitsId are stored as read, with no check against the LocaleInfo
            // values; an unknown language falls back to English text in AboutDlg and
            // AppResourcesDic.
            LanguageId = appSection.Settings[_languageId].Value;
            UnitsId = appSection.Settings[_unitsId].Value;
            IsNoCard = Convert.ToBoolean(appSection.Settings[_isNoCardKey].Value);

            // Keys run curve0, curve1 and so on up to CurveCount minus 1; each must be present and
            // hold a string ColorConverter accepts, such as an #AARRGGBB hex value, or conversion
            // throws.
            for (int i = 0; i < WpfPelriDex.CurvesBuffer.CurveCount; i++)
			{
                CurveColors.Add ((Color)ColorConverter.ConvertFromString (appSection.Settings[_curveColorPrefix+i.ToString()].Value));
			}

            // Unlike the curve colors, canvasBackground is optional and falls back to a fixed ARGB
            // literal.
            if (appSection.Settings.AllKeys.Contains("canvasBackground"))
            {
                CanvasBackground = (Color)ColorConverter.ConvertFromString(appSection.Settings["canvasBackground"].Value);
            }
            else
            {
                CanvasBackground = (Color)ColorConverter.ConvertFromString("#FF646464");  
            }

            // A configured dataPath is used only when that directory already exists; a missing key
            // or a nonexistent path both fall back to a Data folder under the executable
            // directory, which need not exist yet because CreateDirectory below creates the whole
            // chain.
            if (appSection.Settings.AllKeys.Contains("dataPath"))
            {
                string newPath = appSection.Settings["dataPath"].Value;
                if (Directory.Exists(newPath))
                {
                    DatabaseBaseDir = newPath;
                }
                else
                {
                    DatabaseBaseDir = ExecutableFilePath + "\\Data\\";
                }
            }
            else
            {
                DatabaseBaseDir = ExecutableFilePath + "\\Data\\";
            }
            // Data goes into one subfolder per day named by the local date in yyyy-MM-dd form,
            // created if needed; DataDir is fixed at startup, so a process running past midnight
            // keeps using the start day's folder.
            string fullPath = Path.Combine(DatabaseBaseDir, DateTime.Now.ToString("yyyy-MM-dd"));
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            DataDir = fullPath;

            // These three intervals and the playback list are required and must parse as integers;
            // a playback value of 1,2,4 adds 1, 2 and 4 in order, while an empty item makes
            // Convert.ToInt32 throw FormatException.
            CurveAndSaveSampleTimeInterval = Convert.ToInt32(appSection.Settings[_curveAndSaveSampleTimeIntervalKey].Value);
            CurveDBSampleInterval          = Convert.ToInt32(appSection.Settings[_curveDBSampleIntervalKey].Value);
            DevIdleTimeInterval            = Convert.ToInt32(appSection.Settings[_devIdleTimeIntervalKey].Value);
            foreach (var item in appSection.Settings[_playbackTimeIntervalKey].Value.Split(','))
	        {
                PlaybackTimeInterval.Add(Convert.ToInt32(item));
	        }
            // Convert.ToBoolean accepts True or False in any letter case, which is the form
            // SetNoFirstStartup writes back.
            IsFirstStartup   = Convert.ToBoolean(appSection.Settings[_isFirstStartupKey].Value);
            IsDecrypted      = Convert.ToBoolean(appSection.Settings[_isDecryptedKey].Value);  
            RegisterCode     = appSection.Settings[_isRegisterKey].Value;  

            if (appSection.Settings.AllKeys.Contains("selectedRef"))
            {
                // The stored integer is cast straight to the RefrigerantType enum, so a number
                // with no matching member still passes through as an enum value.
                ConvertingInfo.SetRefrigerantType((InterfaceLib.RefrigerantType)Convert.ToInt32(appSection.Settings["selectedRef"].Value));
            }
        }

        /// <summary>
        /// Declared after LoadOtherConfig but, as static initializers, assigned before the static
        /// constructor body calls it.
        /// </summary>
        private static string _curveAndSaveSampleTimeIntervalKey  = "CurveAndSaveSampleTimeInterval";
        private static string _curveDBSampleIntervalKey           = "CurveDBSampleInterval";
        private static string _devIdleTimeIntervalKey             = "DevIdleTimeInterval";
        private static string _playbackTimeIntervalKey            = "PlaybackTimeInterval";
        private static string _isFirstStartupKey                  = "isFirstStartup";
        private static string _isNoCardKey                        = "isNoCard";
        private static string _isRegisterKey                      = "RegisterCode";
        private static string _isDecryptedKey                     = "isDecrypted";

        /// <summary>
        /// 协议管理器
        /// </summary>
        private static ProtocolConfig _protocolConfigInfo = new ProtocolConfig();
        /// <summary>
        /// 加载协议配置信息
        /// </summary>
        private static void LoadProtocolConfig()
        {
            // Fills the existing _protocolConfigInfo object from ProtocolConfig.xml in the
            // executable directory; GetIProtocolImplClassName answers from whatever this load put
            // there.
            ProtocolCfgHelper.Load(ExecutableFilePath + "\\" + "ProtocolConfig.xml", _protocolConfigInfo);
        }

        /// <summary>
        /// 获取协议接口实现类名
        /// </summary>
        public static string GetIProtocolImplClassName(string key)
        {
            return _protocolConfigInfo.GetImplClassName(key);
        }

        /// <summary>
        /// 寻找可用的文件名
        /// </summary>
        /// <returns>可用文件名</returns>
        private static string FindAvailableFileName(string prefix, ref int cnt)
        {
            // Tries prefix, counter and .txt in DataDir, advancing the counter after every
            // attempt, and returns the first name with no existing file: with prefix log and cnt
            // 0, if log0.txt exists and log1.txt does not, it returns log1.txt and leaves cnt at
            // 2. Only the bare file name is returned, not the full path.
            string fileName;
            do
            {
                fileName = prefix + cnt.ToString() + ".txt";
                ++cnt;
            }
            while (File.Exists(Path.Combine(DataDir, fileName)));

            return fileName;
        }

        /// <summary>
        /// 设置非首次启动
        /// </summary>
        public static void SetNoFirstStartup()
        {
            // Once the flag is false the file write is skipped, so repeated calls cost nothing
            // after the first.
            if (IsFirstStartup)
            {
                Dictionary<string, string> items = new Dictionary<string, string>()
                                                   {
                                                       {_isFirstStartupKey, false.ToString()}
                                                   };

                // false.ToString() stores the text False, which LoadOtherConfig parses back at the
                // next start; the in-memory flag changes only after the save returns, so a failing
                // save leaves it true.
                AppConfigHelper.Save(items);

                IsFirstStartup = false;
            }
        }
    }
}
