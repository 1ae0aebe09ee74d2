/*
 * Holds a group of devices keyed by integer address in a concurrent dictionary, and answers value
 * and display lookups by forwarding them to the device found. It also raises a clock update tagged
 * with the group's own address. ClockUpdateEventArgs carries that address as Can2Ip along with the
 * time string.
 */
using System;
using System.Collections.Concurrent;

namespace InterfaceLib
{
    public class ClockUpdateEventArgs : EventArgs
    {
        public string TimeString { get; private set; }
        public int Can2Ip { get; private set; }
        public ClockUpdateEventArgs(int can2Ip, string timeString)
        {
            Can2Ip = can2Ip;
            TimeString = timeString;
        }
    }
    public class RawDeviceGroup
    {
        #region Fields
        protected string _name;
        protected int _addr;
        protected string _devType;
        protected ProtocolMeta _protMeta;
        #endregion

        #region Events
        public EventHandler<ClockUpdateEventArgs> ClockUpdated;
        #endregion

        #region PublicMethods
        public void UpdateClock(string timeString)
        {
            // Handlers receive _addr as Can2Ip; with no subscriber the call does nothing.
            if (ClockUpdated != null)
                ClockUpdated(this, new ClockUpdateEventArgs(_addr, timeString));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Exposed for callers to lock on; nothing in this class locks it.
        /// </summary>
        public object SynObject { get { return _synObject; } }
        public ConcurrentDictionary<int, Device> DeviceSet { get { return _deviceSet; } set { _deviceSet = value; } }

        public string Name { get { return _name; } set { _name = value; } }
        public int Addr { get { return _addr; } set { _addr = value; } }
        public string DevType { get { return _devType; } set { _devType = value; } }
        public DevGroupCat DeviceGroupCat { get; set; }
        public ProtocolMeta ProtMeta { get { return _protMeta; } set { _protMeta = value; } }
        public bool IsActive { get; set; }

        private bool _isShowOneOutdoor;
        public bool IsShowOneOutdoor
        {
            get { return _isShowOneOutdoor; }
            set { _isShowOneOutdoor = value; }
        }
        #endregion

        #region VirtualMethods

        /// <summary>
        /// index packs the device key in bits 16 to 23 and the parameter in the low 16 bits, so
        /// 0x00030010 reads parameter 16 of device 3. An empty set or missing key returns 0, which
        /// looks the same as a real zero.
        /// </summary>
        public double GetParamDValue(int index)
        {
            if (DeviceSet.Count != 0)
            {
                int connectId = (index >> 16) & (0xff);
                int paramIndex = index & 0xffff;
                if (DeviceSet.ContainsKey(connectId))
                {
                    return DeviceSet[connectId].GetParamDValue((ushort)paramIndex);
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns null when no device has devAddr; paramIndex is cut to 16 bits.
        /// </summary>
        public string GetDispValue(int devAddr, int paramIndex)
        {
            var dev = GetDevice(devAddr);
            if (dev != null)
                return dev.GetParamDispValue((ushort)paramIndex);
            return null;
        }
        #endregion

        /// <summary>
        /// Looks up the shared ProtocolMetas registry; the group's own ProtMeta is not consulted.
        /// </summary>
        public ProtocolMeta GetProtocolMeta(string protMetaId)
        {
            return ProtocolMetas.GetProtocolMeta(protMetaId);
        }

        private object _synObject = new object();
        private ConcurrentDictionary<int, Device> _deviceSet = new ConcurrentDictionary<int, Device>();


        public Device GetDevice(int addr)
        {
            if (_deviceSet.ContainsKey(addr))
            {
                return _deviceSet[addr];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Removing an address that is not present does nothing.
        /// </summary>
        public void Remove(int devAddr)
        {
            Device dev = null;
            DeviceSet.TryRemove(devAddr, out dev);
        }
    }
}
