/*
 * Holds the shared state of one debugger session: monitoring or replay status, the current device
 * group and its key, sample times, the receiver map, a per-address UI meta key map and the
 * database settings. The constructor builds a per-run password from the static guid and a
 * timestamped file name under AppConfig.DataDir, then formats the live and sample connection
 * strings once. Later changes to the password, file name or format strings do not rebuild those
 * stored strings. Only the CurrentDeviceGroup setter raises an event; every other setter just
 * stores its value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.IO;
using System.Data.OleDb;
using WpfPelriDex;
using InterfaceLib;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CentralACDebugger
{
	/// <summary>
	/// 监视状态
	/// <list type="bullet">
	/// <item>None - 未开始</item>
	/// <item>Monitoring - 监控中</item>
	/// <item>Playbacking - 回放中</item>
	/// </list>
	/// </summary>
	public enum MonitorStatus
	{
		/// <summary>
		/// None is the value _isMonitoring holds until a caller sets another status.
		/// </summary>
		None,
		Monitor,
		Replay,
		ConnectUI
	}

	public class DebuggerContext : INotifyPropertyChanged
	{
		/// <summary>
		/// -1 until a caller assigns a group key. The setter takes any value and raises no event.
		/// </summary>
		private int _currentDeviceGroupKey = -1;
		private ReceiverMap _receiverMap = new ReceiverMap();
		private UIDeviceGroup _currentDeviceGroup;
		/// <summary>
		/// All three flags start true and change only through their setters.
		/// </summary>
		private bool _isRegistered = true;
        private bool _isgmv5 = true;
        private bool _isgmv6 = true;

        /// <summary>
        /// Maps a device address to its UI meta key. AddDevUIMeta keeps the first key stored for an
        /// address.
        /// </summary>
        private Dictionary<int, string> _devUIMetaMap = new Dictionary<int, string>();

		/// <summary>
		/// Both times are taken when the context is constructed, so they match until a caller sets
		/// them.
		/// </summary>
		protected DateTime _currentSampleTime = DateTime.Now;
		protected DateTime _bgnSampleTime = DateTime.Now;

		private string _databaseFileName = "";
		private string _connectionString = string.Empty;
		private string _connectionStringSample = string.Empty;

		protected MonitorStatus _isMonitoring = MonitorStatus.None;
		/// <summary>
		/// The interval is in milliseconds, so the default of 3000 is three seconds.
		/// </summary>
		protected int _currentPlaybackInterval = 3000; /// ms

		/// <summary>
		/// The sample string has no password placeholder, so only the file path is substituted into
		/// it.
		/// </summary>
		protected string _connectionFormatStringSample = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source='{0}';mode=12;Jet OLEDB:Database Password='DB_PASSWORD'";
		/// <summary>
		/// {0} takes the database file path and {1} takes the password.
		/// </summary>
		protected string _connectionFormatString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source='{0}';Jet OLEDB:Database Password='{1}'";
        /// <summary>
        /// Takes the same {0} path and {1} password arguments as the Jet format, through the ACE
        /// 12.0 provider.
        /// </summary>
        protected string _connectionFormatStringAccdb = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source='{0}';Jet OLEDB:Database Password='{1}'";

		protected ILoadCurveData _iLoadCurveData = new DeviceCurvesDataHelper();

		/// <summary>
		/// -1 means no device group has been chosen for database saving.
		/// </summary>
		protected int _databaseSavingDevGroupAddr = -1;
		protected bool _hasDatabaseSavingWarningDlgDisplayed = false;

        /// <summary>
        /// A hex string with the dashes removed, cut to a random length, and created once per
        /// process. Key2 reads index 8, so the length must be at least 9.
        /// </summary>
        static public string guid = Guid.NewGuid().ToString().Replace("-", "").Substring(0, Utils.getRandomNum());

        private string _dbpwd;
        /// <summary>
        /// The constructor uses the password once to build ConnectionString. Setting it afterwards
        /// leaves that string unchanged.
        /// </summary>
        public string Dbpwd
        {
            get
            {
                return _dbpwd;
            }
            set
            {
                _dbpwd = value;
            }
        }

        /// <summary>
        /// These are static, so every new context overwrites them. Because guid is also static,
        /// each context computes the same values within one process.
        /// </summary>
        public static int Key1;
        public static int Key2;

		/// <summary>
		/// The password must exist before the connection strings are formatted, because
		/// ConnectionString embeds it as argument {1}.
		/// </summary>
		public DebuggerContext()
		{
			// Generate a changable database password by guid 
            _dbpwd = Utils.GenerateDbPwd(guid + "Jalsato");
			// Example file name: "20240101120000_<guid>_1.mdb", stamped with the local time when
			// the context is created.
			_databaseFileName = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + guid + "_1.mdb";

            // Both keys come from character codes of the guid, so they change on every run.
            Key1 = (byte)guid[2] + (byte)guid[6] - (byte)guid[7];
            Key2 = (byte)guid[0] - (byte)guid[8] + (byte)guid[guid.Length - 1];

			// The file goes into the application's data directory, for example AppConfig.DataDir
			// plus the generated .mdb name.
			DefaultDatabaseFilePath = Path.Combine(AppConfig.DataDir, _databaseFileName);
			// The default file path must be set before these strings are formatted, because both
			// embed it.
			_connectionString = String.Format(ConnectionFormatString, DefaultDatabaseFilePath, _dbpwd);
			_connectionStringSample = String.Format(ConnectionFormatStringSample, DefaultDatabaseFilePath);
		}

        /// <summary>
        /// 当前的子机分组
        /// </summary>
        public UIDeviceGroup CurrentDeviceGroup
        {
            get
            {
                return _currentDeviceGroup;
            }
            set
            {
                _currentDeviceGroup = value;
                // The event fires on every assignment, including null or the same group again, so
                // handlers must cope with repeats.
                OnCurrentDevGroupChanged();
            }
        }

		/// <summary>
		/// 当前的分组KEY值
		/// </summary>
		public int CurrentDeviceGroupKey
		{
			get
			{
				return _currentDeviceGroupKey;
			}

			set
			{
				_currentDeviceGroupKey = value;
			}
		}

		public Uri CurrentUIUri
		{
			get;
			set;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string info)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		public event EventHandler CurrentDevGroupChanged;

		private void OnCurrentDevGroupChanged()
		{
			if(CurrentDevGroupChanged != null)
			{
				CurrentDevGroupChanged(this, new EventArgs());
			}
		}

		public object CurrentPage
		{
			get;
			set;
		}

        /// <summary>
        /// 当前采样时间
        /// </summary>
		public DateTime CurrentSampleTime
		{
			get
			{
				return _currentSampleTime;
			}
			set
			{
				_currentSampleTime = value;
			}
		}

        /// <summary>
        /// 采样起始时间
        /// </summary>
		public DateTime BgnSampleTime
		{
			get
			{
				return _bgnSampleTime;
			}

			set
			{
				_bgnSampleTime = value;
			}
		}

        /// <summary>
        /// 模块接收缓冲区支持
        /// </summary>
		public ReceiverMap Receivers
		{
			get
			{
				return _receiverMap;
			}

			set
			{
				_receiverMap = value;
			}
		}

		private bool _isAddingDev = false;

		public bool IsAddingDev
		{
			get
			{
				return _isAddingDev;
			}

			set
			{
				_isAddingDev = value;
			}
		}

		public bool IsRegistered
		{
			get
			{
				return _isRegistered;
			}

			set
			{
				_isRegistered = value;
			}
		}

        public bool IsGMV5
        {
            get
            {
                return _isgmv5;
            }

            set
            {
                _isgmv5 = value;
            }
        }

        public bool IsGMV6
        {
            get
            {
                return _isgmv6;
            }

            set
            {
                _isgmv6 = value;
            }
        }

        /// <summary>
        /// 数据文件名
        /// </summary>
		public string DatabaseFileName
		{
			get
			{
				return _databaseFileName;
			}
			set
			{
				_databaseFileName = value;
			}
		}

        /// <summary>
        /// 数据源文件连接字符串
        /// </summary>
		public string ConnectionString
		{
			get
			{
				return _connectionString;
			}
			set
			{
				_connectionString = value;
			}
		}

        /// <summary>
        /// 采样库连接字符串
        /// </summary>
		public string ConnectionStringSample
		{
			get
			{
				return _connectionStringSample;
			}
			set
			{
				_connectionStringSample = value;
			}
		}

        /// <summary>
        /// 用于回放的数据库连接器
        /// </summary>
		public OleDbConnection PlaybackDatabaseConnection
		{
			// This class only stores the connection. It never opens, closes or disposes it.
			get;
			set;
		}

		public MonitorStatus IsMonitoring
		{
			get
			{
				return _isMonitoring;
			}
			set
			{
				_isMonitoring = value;
			}
		}

		public string DefaultDatabaseFilePath
		{
			get;
			set;
		}

		/// <summary>
		/// Kept apart from DefaultDatabaseFilePath, so replaying a file does not change the path
		/// used for recording.
		/// </summary>
		public string CurrentPlaybackDatabaseFilePath
		{
			get;
			set;
		}

		public int CurrentPlaybackInterval
		{
			get
			{
				return _currentPlaybackInterval;
			}
			set
			{
				_currentPlaybackInterval = value;
			}
		}

		/// <summary>
		/// Replacing the format after construction does not reformat ConnectionString. A caller has
		/// to rebuild that string and set it.
		/// </summary>
		public string ConnectionFormatString
		{
			get
			{
				return _connectionFormatString;
			}
			set
			{
				_connectionFormatString = value;
			}
		}

        /// <summary>
        /// 采样库连接字符串
        /// </summary>
		public string ConnectionFormatStringSample
		{
			get
			{
				return _connectionFormatStringSample;
			}
			set
			{
				_connectionFormatStringSample = value;
			}
		}

        public string ConnectionFormatStringAccdb
        {
            get
            {
                return _connectionFormatStringAccdb;
            }
            set
            {
                _connectionFormatStringAccdb = value;
            }
        }

        /// <summary>
        /// 曲线加载器
        /// </summary>
        public ILoadCurveData CurveDataLoader
        {
            get
            {
                return _iLoadCurveData;
            }
            set
            {
                _iLoadCurveData = value;
            }
        }

		/// <summary>
		/// Shares its -1 "none chosen" default with the backing field.
		/// </summary>
		public int DatabaseSavingDevGroupAddr
		{
			get
			{
				return _databaseSavingDevGroupAddr;
			}
			set
			{
				_databaseSavingDevGroupAddr = value;
			}
		}

		public bool HasDatabaseSavingWarningDlgDisplayed
		{
			get
			{
				return _hasDatabaseSavingWarningDlgDisplayed;
			}
			set
			{
				_hasDatabaseSavingWarningDlgDisplayed = value;
			}
		}

		/// <summary>
		/// A second call with an address that is already stored is ignored. To change the key, call
		/// RemoveDevUIMetaKey first.
		/// </summary>
		public void AddDevUIMeta(int addr, string metakey)
		{
			if(!_devUIMetaMap.ContainsKey(addr))
			{
				_devUIMetaMap.Add(addr, metakey);
			}
		}

		/// <summary>
		/// Returns null for an unknown address, so callers must check before using the key.
		/// </summary>
		public string GetDevUIMetaKey(int addr)
		{
			if(_devUIMetaMap.ContainsKey(addr))
			{
				return _devUIMetaMap[addr];
			}

			return null;
		}

		public void RemoveDevUIMetaKey(int addr)
		{
			if(_devUIMetaMap.ContainsKey(addr))
			{
				_devUIMetaMap.Remove(addr);
			}
		}

		/// <summary>
		/// Throws a NullReferenceException if CurveDataLoader has been replaced by something that
		/// is not a DeviceCurvesDataHelper.
		/// </summary>
		public void SetDeviceCurveDataHelperConnectionString(string connString)
		{
			(CurveDataLoader as DeviceCurvesDataHelper).ConnectionString = connString;
		}
	}
}
