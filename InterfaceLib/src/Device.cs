/*
 * Holds the latest sampled values of one device. There are three dictionaries, for bool, double
 * and string values, each keyed by a data type and a position. Each Add*Value call stores its
 * value, marks the device active, stamps the sample time, and passes the value to an optional UI
 * listener. The getters return a default value ("--", 0 or false) while the device is inactive.
 * GetParamDispValue looks up the parameter's metadata (an override first, otherwise the template)
 * to pick the bool, string or number path, then formats the value through UIUtilHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace InterfaceLib
{
    public class Device : INotifyPropertyChanged
    {
        /// <summary>
        /// CAN1 addresses of a group run below this: ODUs from 8, IDUs 32 to 111.
        /// </summary>
        public const int MaxCountPerGroup = 112;

        private DeviceMeta _deviceMeta;
       
        private DeviceInfo _devInfo;
        public DeviceMeta DevMeta
        {
            get { return _deviceMeta; }
            set { _deviceMeta = value; }
        }

        public DeviceInfo DevInfo
        {
            get { return _devInfo; }
            set { _devInfo = value; }
        }
        
        protected bool _isProjectNOChanged;
        public bool IsProjectNOChanged
        {
            get { return _isProjectNOChanged; }
            set { _isProjectNOChanged = value; }
        }

        private IDevDataUpdated _iDevDataUpdated;
        public IDevDataUpdated IDevUIDataUpdated
        {
            get { return _iDevDataUpdated; }
            set { _iDevDataUpdated = value; }
        }

        /// <summary>
        /// Locks the bool dictionary. The copy constructor locks this object while copying, and
        /// AddBoolValue locks it while writing.
        /// </summary>
        private object _boolSynObject = new object();

        public object BoolSynObject
        {
            get { return _boolSynObject; }
        }

        private object _doubleSynObject = new object();

        public object DoubleSynObject
        {
            get { return _doubleSynObject; }
        }

        /// <summary>
        /// IsActive is stored in DevInfo, not in Device, so replacing DevInfo also changes this
        /// value.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return DevInfo.IsActive; 
            }
            set
            {
                DevInfo.IsActive = value;
            }
        }



        protected string _dispName = "-";

        public string DispName
        {
            get { return _dispName;}
            set 
            {
                // PropertyChanged is raised only when the name actually changes, so setting the
                // same name again raises nothing.
                if (value != _dispName)
                {
                    _dispName = value;
                    OnPropertyChanged("DispName");
                }
            }
        }

        /// <summary>
        /// A new device starts active, with empty value tables and no DeviceMeta. DevMeta must be
        /// set before calling GetParamFloatValue or GetParamDispValue, because both read it.
        /// </summary>
        public Device()
        {
            _devInfo = new DeviceInfo();
            
            _boolValueDic = new Dictionary<int, bool>();
            _nonBoolValueDic = new Dictionary<int, double>();
            _stringValueDic = new Dictionary<int, string>();
           
            _deviceMeta = null;

            _devInfo.IsActive = true;
        }

        /// <summary>
        /// Makes a snapshot of another device. DeviceInfo is copied member by member, and the value
        /// tables are copied while the source's locks are held. DispName, the UI listener and
        /// PropertyChanged subscribers are not carried over, so the copy's name is "-".
        /// </summary>
        public Device(Device dev)
        {
            _devInfo = dev._devInfo.ShallowCopy();

            lock (dev.BoolSynObject)
            {
                _boolValueDic = new Dictionary<int, bool>(dev._boolValueDic);

            }

            lock (dev.DoubleSynObject)
            {
                _nonBoolValueDic = new Dictionary<int, double>(dev._nonBoolValueDic);
                _stringValueDic = new Dictionary<int, string>(dev._stringValueDic);
            }

            // DeviceMeta is shared with the source device by reference, not copied.
            _deviceMeta = dev._deviceMeta;
        }

        private Dictionary<int, bool> _boolValueDic = null;

        public Dictionary<int, bool> BoolValueDic
        {
            get { return _boolValueDic; }
        }

        public void AddBoolValue(byte dt, byte pos, bool val, DateTime sampleTime)
        {
            int key = ProtUtil.GetKeyByDataTypeAndPos(dt, pos);
            
            DevInfo.IsActive = true;
            lock (BoolSynObject)
            {
                _boolValueDic[key] = val;
            }
            DevInfo.SampleTime = sampleTime;
            if (IDevUIDataUpdated != null)
            {
                // The device key puts GroupNO in the high byte and IpAddress in the low byte, and
                // only the low byte of GroupNO is kept. Example: group 3 and IP 0x21 give 0x0321.
                // The parameter key is dt << 8 | pos, so dt 0x12 and pos 5 give 0x1205.
                IDevUIDataUpdated.UpdateUIDevDataWithDevName<bool>(this.DispName, DevInfo.GroupNO << 8 & 0xff00 | DevInfo.IpAddress, dt << 8 | pos, val, sampleTime);
            }
        }


        public void AddDoubleValue(byte dt, byte pos, double val, DateTime sampleTime)
        {
            int key = ProtUtil.GetKeyByDataTypeAndPos(dt, pos);
            
            _nonBoolValueDic[key] = val;

            // The dictionary keeps the full value. Only the copy sent to the UI listener is
            // rounded to two decimals, for example 21.456 becomes 21.46.
            val = Math.Round(val, 2);
            DevInfo.IsActive = true;
            DevInfo.SampleTime = sampleTime;

            if (key == 272)//制冷Set Point
            {
                val = Math.Round(val, 2);
            }

            if (IDevUIDataUpdated != null)
            {
                IDevUIDataUpdated.UpdateUIDevDataWithDevName<double>(this.DispName, DevInfo.GroupNO << 8 & 0xff00 | DevInfo.IpAddress, dt << 8 | pos, val, sampleTime);
            }
        }

        public void AddStringValue(byte dt, byte pos, string val, DateTime sampleTime)
        {
            int key = ProtUtil.GetKeyByDataTypeAndPos(dt, pos);

            lock (DoubleSynObject)
            {
                _stringValueDic[key] = val;
            }

            DevInfo.IsActive = true;
            DevInfo.SampleTime = sampleTime;
            if (IDevUIDataUpdated != null)
            {
                IDevUIDataUpdated.UpdateUIDevDataWithDevName<string>(this.DispName, DevInfo.GroupNO << 8 & 0xff00 | DevInfo.IpAddress, dt << 8 | pos, val, sampleTime);
            }
        }

        private Dictionary<int, double> _nonBoolValueDic = null;
        private Dictionary<int, string> _stringValueDic = null;

        /// <summary>
        /// Indexes the dictionary directly, so a key that was never stored throws
        /// KeyNotFoundException. The ushort overload returns 0 in that case.
        /// </summary>
        public double GetDoubleValue(byte dt, byte pos)
        {
            if (!IsActive)
            {
                return (double)0;
            }
            return _nonBoolValueDic[ProtUtil.GetKeyByDataTypeAndPos(dt, pos)];
        }

        /// <summary>
        /// The index is used as the dictionary key as it is, with no conversion through ProtUtil.
        /// </summary>
        public double GetDoubleValue(ushort index)
        {
            if (!IsActive)
            {
                return (double)0;
            }
            if (_nonBoolValueDic.ContainsKey(index) )
            {
                return _nonBoolValueDic[index];
            }
            return 0;
          
        }

        public bool GetBoolValue(byte dt, byte pos)
        {
            if (!IsActive)
            {
                return false;
            }
            return _boolValueDic[ProtUtil.GetKeyByDataTypeAndPos(dt, pos)];
        }

        public bool GetBoolValue(ushort index)
        {
            if (!IsActive)
            {
                return false;
            }
            if (this._boolValueDic.ContainsKey(index) && this._boolValueDic[index])
                return true;
            return false;
        }

        public float GetParamFloatValue(ushort index)
        {
            // Shift binds tighter than &, so this is (index >> 4) & 0xfff. Example: index 0x1205
            // gives 0x120, which is then checked against BitsDT to choose the bool table.
            int datatype = index >> (8 - 4) & 0xfff;
            if (P7EFrameHelper.BitsDT.Contains(datatype))
            {
                if (_boolValueDic.ContainsKey(index))
                {
                    return Convert.ToSingle(_boolValueDic[index]);
                }
                return 0f;
            }

            if (DevMeta.TemplateProtocol.GetParamItemMeta(index).IsEnum)
            {
                if (this._nonBoolValueDic.ContainsKey(index))
                {
                    // Enum values are cut to a short before widening to float, so a stored 3.7 is
                    // returned as 3.
                    return (short)this._nonBoolValueDic[index];
                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                if (_nonBoolValueDic.ContainsKey(index))
                    return (float)_nonBoolValueDic[index];
                return 0f;
            }
        }

        public string GetParamValueString(ushort index)
        {
            if (!IsActive)
            {
                return "--";
            }
            // A stored string takes priority. Otherwise a bit-type index gives "True" or "False",
            // and any other index gives the double's ToString, or "0" when nothing is stored.
            if (_stringValueDic.ContainsKey(index))
            {
                return _stringValueDic[index];
            }
            else
            {
                int datatype = index >> (8 - 4) & 0xfff;
                if (P7EFrameHelper.BitsDT.Contains(datatype))
                {
                    return GetBoolValue(index).ToString();
                }
                else
                {
                    return GetDoubleValue(index).ToString();
                }
            }
        }

        public double GetParamDValue(ushort index)
        {
            if (!IsActive)
                return 0f;

            int datatype = index >> (8 - 4) & 0xfff;
            if (P7EFrameHelper.BitsDT.Contains(datatype))
            {
                // A bit value is returned as 1.0 or 0.0, so bit and numeric parameters can share
                // one double-valued path.
                return Convert.ToDouble((GetBoolValue(index)));
            }
            else
            {
                return GetDoubleValue(index);
            }
        }

        public string GetParamDispValue(ushort paramIndex)
        {
            if (!IsActive)
            {
                return "--";
            }

            // The parameter index is split into its two bytes. Example: 0x1205 gives dt 0x12 and
            // pos 0x05. The metadata lookup uses these two values.
            byte dt = (byte)(paramIndex >> 8 & 0xff);
            byte pos = (byte)(paramIndex & 0xff);
            ParamItemMeta item =  null;
                
            // An entry in DevMeta.Overrides replaces the template metadata for this index only.
            if (DevMeta.Overrides.ContainsKey(paramIndex))
            {
                item = DevMeta.Overrides[paramIndex];
            }
            else
            {
                item = DevMeta.TemplateProtocol.GetParamItemMeta(dt, pos);
            }

            // With no metadata there is no way to format the value, so an empty string is returned
            // instead of "--".
            if (item == null )
            {
                return string.Empty;
            }

            if (item.IsBits)
            {
                bool val = GetBoolValue(paramIndex);
                return UIUtilHelper.GetParamDispContent(DevInfo.IpAddress, paramIndex, val, item);
            }
            else if (item.IsString)
            {
                string val = GetParamValueString(paramIndex);
                return UIUtilHelper.GetParamDispContent(DevInfo.IpAddress, paramIndex, val, item);
            }
            else
            {
                double val = GetParamDValue(paramIndex);
                return UIUtilHelper.GetParamDispContent(DevInfo.IpAddress, paramIndex, val, item);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is checked for null first, because the event has no subscribers until
        /// something attaches.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
