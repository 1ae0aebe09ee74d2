/*
 * Wraps a RawDeviceGroup for display, reading and writing its name, address, type, category,
 * protocol and active flag straight through and forwarding value lookups to it. It keeps its own
 * sorted, notifying device dictionary beside the raw group's set, so removals go to both. Clock
 * updates from the raw group are raised again with this wrapper as sender. Commands go out through
 * the ISend given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace InterfaceLib
{
    // b.在客户端，全部使用UIDeviceGroup，不应该使用RawDeviceGroup，因为在客户端只是需要设备列表
    public class UIDeviceGroup : IDeviceGroupCallback
    {
        #region Events
        public EventHandler<ClockUpdateEventArgs> ClockUpdated;
        #endregion

        #region PublicMethods
        /// <summary>
        /// Subscribed in the constructor; builds a new argument object with the same address and
        /// time.
        /// </summary>
        public void _updateClock(object sender, ClockUpdateEventArgs e)
        {
            if (ClockUpdated != null)
                ClockUpdated(this, new ClockUpdateEventArgs(e.Can2Ip, e.TimeString));
        }
        #endregion

        public RawDeviceGroup DeviceGroup { get; set; }

        private SortedNotifyDictionary<int, Device> _devices = new SortedNotifyDictionary<int, Device>();
        public SortedNotifyDictionary<int, Device> Devices
        {
            get { return _devices; }
            set { _devices = value; }
        }

        /// <summary>
        /// Read-only here; the flag is changed on the wrapped group.
        /// </summary>
        public bool IsShowOneOutdoor
        {
            get
            {
                return DeviceGroup.IsShowOneOutdoor;
            }
        }

        /// <summary>
        /// Star-sized widths 10 and 30, so two columns using them split the space one to three.
        /// </summary>
        private GridLength _secOutdoorWidth = new GridLength(10, GridUnitType.Star);

        public GridLength SecOutdoorWidth
        {
            get { return _secOutdoorWidth; }
            set { _secOutdoorWidth = value; }
        }

        private GridLength _firOutdoorWidth = new GridLength(30, GridUnitType.Star);

        public GridLength FirOutdoorWidth
        {
            get { return _firOutdoorWidth; }
            set { _firOutdoorWidth = value; }
        }




        #region Properties

        public string Name { get { return DeviceGroup.Name; } set { DeviceGroup.Name = value; } }
        public int Addr { get { return DeviceGroup.Addr; } set { DeviceGroup.Addr = value; } }
        public string DevType { get { return DeviceGroup.DevType; } set { DeviceGroup.DevType = value; } }
        public DevGroupCat DeviceGroupCat { get { return DeviceGroup.DeviceGroupCat; } set { DeviceGroup.DeviceGroupCat = value; } }
        public ProtocolMeta ProtMeta { get { return DeviceGroup.ProtMeta; } set { DeviceGroup.ProtMeta = value; } }
        public bool IsActive { get { return DeviceGroup.IsActive; } set { DeviceGroup.IsActive = value; } }
        #endregion

        public UIDeviceGroup(RawDeviceGroup rawDG)
        {
            DeviceGroup = rawDG;
            // Every forwarding property depends on DeviceGroup, which this constructor sets.
            DeviceGroup.ClockUpdated += _updateClock;
        }

        /// <summary>
        /// The group's commands go out through iSend (the program's communication manager).
        /// </summary>
        public UIDeviceGroup(RawDeviceGroup rawDG, ISend iSend)
            : this(rawDG)
        {
            _iSend = iSend;
        }

        /// <summary>
        /// Set only by the two-argument constructor; OutputCmd and OutputCmdEx need it.
        /// </summary>
        private ISend _iSend;

        #region IDeviceGroupCallback Members

        public double GetParamDValue(int index)
        {
            return DeviceGroup.GetParamDValue(index);
        }

        public string GetDispValue(int devAddr, int paramIndex)
        {
            return DeviceGroup.GetDispValue(devAddr, paramIndex);
        }

        public ProtocolMeta GetProtocolMeta(string protMetaId)
        {
            return DeviceGroup.GetProtocolMeta(protMetaId);
        }

        public Device GetDevice(int addr)
        {
            return DeviceGroup.GetDevice(addr);
        }

        public void OutputCmd(byte[] cmdData)
        {
            _iSend.Send(cmdData);
        }

        /// <summary>
        /// The frame already carries the device address.
        /// </summary>
        public void OutputCmdEx(int devAddr, byte[] cmdData)
        {
            _iSend.Send(cmdData);
        }

        #endregion

        public void RemoveDevice(int devAddr)
        {

            // The display dictionary and the raw group's set are separate, so both drop the
            // device.
            Devices.Remove(devAddr);
            DeviceGroup.Remove(devAddr);
        }

        public void RemoveIdleDevWithSameProjNO(int projNO)
        {
            // Takes the first inactive device whose value at parameter 4112 equals projNO, so each
            // call removes at most one device, using its DevInfo.IpAddress as the key.
            Device dev = Enumerable.FirstOrDefault(_devices.Values, e => e.GetDoubleValue((ushort)4112) == projNO && !e.IsActive);
            if (dev != null)
            {
                _devices.Remove(dev.DevInfo.IpAddress);
                DeviceGroup.Remove(dev.DevInfo.IpAddress);
            }
        }
    }
}
