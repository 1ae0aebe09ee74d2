/*
 * Describes one kind of device: version strings, a list of id strings, a UI key and type, database
 * table metas, and ParamItemMeta overrides keyed by int index. The constructor points a private
 * template Device back at this meta through its DevMeta property. GenerateDevice then constructs a
 * new Device from that same template on every call. Most members are plain settable collections
 * that callers fill after construction. A collection setter replaces the instance rather than
 * merging into it.
 */
using System.Collections.Generic;
using System.Collections;

namespace InterfaceLib
{
    public class DeviceMeta
    {
        #region MemberVar

        protected List<string> _ids = new List<string>();
        bool _isShowOneOutdoor = false;
        private HashSet<byte> _dataCatagories = new HashSet<byte>();
        /// <summary>
        /// This instance initializer reads the static _dtValidBitsCount. Static fields are
        /// initialized before any instance exists, so the array always has 28672 bits.
        /// </summary>
        private BitArray _validDataCatItems = new BitArray(_dtValidBitsCount);
        /// <summary>
        /// The shared template that GenerateDevice builds from. The constructor links its DevMeta
        /// back to this object.
        /// </summary>
        private Device _templateDevice = new Device();
        protected HashSet<int> _devSummaryInfo = new HashSet<int>();
        private List<UnitDatabaseTableMeta> _tableMetas = new List<UnitDatabaseTableMeta>();
        private Dictionary<int, ParamItemMeta> _overrides = new Dictionary<int, ParamItemMeta>();

        protected int _adjustedAddrBase;
        
        private static int _dtValidBitsCount = 28672;

        #endregion


        #region Properties

        public bool IsShowOneOutdoor
        {
            get { return _isShowOneOutdoor; }
            set { _isShowOneOutdoor = value; }
        }
        /// <summary>
        /// 协议模板版本
        /// </summary>
        public string TemplateVersion
        {
            get;
            set;
        }

        /// <summary>
        /// 设备具体版本
        /// </summary>
        public string DevVersion
        {
            get;
            set;
        }
        /// <summary>
        /// 此设备所支持的指令列表
        /// </summary>
        public List<string> Ids
        {
            // The setter swaps in the caller's list; it does not merge, so earlier entries are
            // dropped.
            get { return _ids; }
            set { _ids = value; }
        }
        /// <summary>
        /// 协议模板
        /// </summary>
        public ProtocolMeta TemplateProtocol { get; set; }

        /// <summary>
        /// 设备UI的识别键值
        /// </summary>
        public string UIKey { get; set; }

        /// <summary>
        /// UI是否为独立UI
        /// </summary>
        public bool IsStandaloneUI
        {
            get;
            set;
        }

        /// <summary>
        /// 设备类型
        /// </summary>
        public DevGroupCat DeviceGroupCat { get; set; }

        /// <summary>
        /// 此协议有效的数据项信息
        /// </summary>
        public HashSet<int> DevSummaryInfo
        {
            get { return _devSummaryInfo; }
            set { _devSummaryInfo = value; }
        }

        /// <summary>
        /// 颠倒显示的开关量: bool parameters whose false state is the alarm
        /// </summary>
        public HashSet<int> DispInvertedBoolParams { get; } = new HashSet<int>();

        public List<UnitDatabaseTableMeta> TableMetas
        {
            get { return _tableMetas; }
            set { _tableMetas = value; }
        }
        /// <summary>
        /// 覆盖通用ParamItemMeta
        /// </summary>
        public Dictionary<int, ParamItemMeta> Overrides
        {
            get { return _overrides; }
            set { _overrides = value; }
        }


        public string DispPrefix
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// Linking the template to this meta is the only work done at construction; every other
        /// member keeps its initializer value or stays null.
        /// </summary>
        public DeviceMeta()
        {
            _templateDevice.DevMeta = this;
        }

        public int AdjustedAddrBase
        {
            get { return _adjustedAddrBase; }
            set { _adjustedAddrBase = value; }
        }

        /// <summary>
        /// 通过设备模板，复制一台设备
        /// </summary>
        /// <returns></returns>
        public Device GenerateDevice()
        {
            // Each call constructs a new Device from the shared template. Null is returned only
            // when no template is present.
            if (_templateDevice != null)
            {
                return new Device(_templateDevice);
            }
            return null;
        }
    }
}
