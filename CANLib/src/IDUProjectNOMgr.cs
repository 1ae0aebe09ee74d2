/*
 * Keeps one static, sorted, change-notifying dictionary of devices whose project number is
 * reported as colliding, keyed by "group:ip". Update adds or refreshes an entry when a collision
 * is reported and removes it when one is not. When that removal empties the dictionary, it calls
 * UnLock on CAN.DevCmdCallback, and Reset always does both. Each entry is a
 * ConflictedProjectNOInfo whose setters raise PropertyChanged, so views bound to the text, device
 * or time see changes. RemoveDevice reuses Update with the flag false.
 */
using System;
using System.Collections.Generic;

using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Display record for one colliding device. Every setter stores the value and then raises
    /// PropertyChanged with that property's name.
    /// </summary>
    public class ConflictedProjectNOInfo : System.ComponentModel.INotifyPropertyChanged
    {
        #region base members
        protected string _dispInfo;

        protected Device _device;
        #endregion // base members

        public string DispInfo
        {
            get
            {
                return this._dispInfo;
            }
            set
            {
                _dispInfo = value;

                this.NotifyPropertyChanged("DispInfo");
            }
        }

        public Device RelatedDevice
        {
            get
            {
                return this._device;
            }
            set
            {
                _device = value;
                this.NotifyPropertyChanged("RelatedDevice");
            }
        }

        protected DateTime _lastRefreshedTime;

        public DateTime LastRefreshedTime
        {
            get
            {
                return this._lastRefreshedTime;
            }
            set
            {
                this._lastRefreshedTime = value;
                this.NotifyPropertyChanged("LastRefreshedTime");
            }
        }

        #region INotifyPropertyChanged members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
        #endregion // INotifyPropertyChanged members
    }

    public class IDUProjectNOMgr
    {
        /// <summary>
        /// Static, so every caller and every peeker shares this one collection for the life of the
        /// process.
        /// </summary>
        protected static SortedNotifyDictionary<string, ConflictedProjectNOInfo> _iduProjectNOCollisionDic = new SortedNotifyDictionary<string, ConflictedProjectNOInfo>();

        public static SortedNotifyDictionary<string, ConflictedProjectNOInfo> ProjectNOCollisionIDUs
        {
            get
            {
                return _iduProjectNOCollisionDic;
            }
        }

        /// <summary>
        /// Clears all entries and unlocks even if nothing was stored; CAN.DevCmdCallback must
        /// implement ILockUI, or the cast throws.
        /// </summary>
        public static void Reset()
        {
            _iduProjectNOCollisionDic.Clear();
            ((ILockUI)CAN.DevCmdCallback).UnLock();
        }

        /// <summary>
        /// Removal is a non-collision update: it deletes the device's entry if there is one, and
        /// unlocks when that was the last entry. A null device is ignored.
        /// </summary>
        public static void RemoveDevice(Device dev)
        {
            if (dev != null)
            {
                Update(dev, DateTime.Now, false);
            }
        }

        public static void Update(Device dev, DateTime refreshedTime, bool isCollision)
        {
            int group = dev.DevInfo.GroupNO;
            int ip = dev.DevInfo.IpAddress;
            // Group 3 and IP 12 give the key "3:12", so each device maps to at most one entry.
            string devId = string.Format("{0}:{1}", group, ip);

            if (_iduProjectNOCollisionDic.ContainsKey(devId))
            {
                if (isCollision)
                {
                    // Group 127 is shown as 1 (127 − 126); every other group is shown as group +
                    // 1, so group 0 also shows as 1.
                    if (group == 127)
                    {
                        ConflictedProjectNOInfo itemInDic = _iduProjectNOCollisionDic[devId];
                        // Parameter 0x1010 supplies the project number, which is truncated to an
                        // int.
                        int pn = (int)dev.GetDoubleValue(0x1010);
                        itemInDic.LastRefreshedTime = refreshedTime;
                        // The format uses only indexes 0, 1 and 3. The text is therefore the
                        // project number, a colon, the shown group, three spaces and the refresh
                        // time as yyyy-MM-dd HH:mm:ss; ip is passed but does not appear.
                        itemInDic.DispInfo = string.Format("{0}:{1}   {3}", pn, group - 126, ip, itemInDic.LastRefreshedTime.ToString(@"yyyy-MM-dd HH:mm:ss"));
                    }
                    else
                    {
                        ConflictedProjectNOInfo itemInDic = _iduProjectNOCollisionDic[devId];
                        int pn = (int)dev.GetDoubleValue(0x1010);
                        itemInDic.LastRefreshedTime = refreshedTime;
                        itemInDic.DispInfo = string.Format("{0}:{1}   {3}", pn, group + 1, ip, itemInDic.LastRefreshedTime.ToString(@"yyyy-MM-dd HH:mm:ss"));
                    }
                }
                else
                {
                    // A non-collision report deletes the entry. The UI is unlocked only when this
                    // empties the dictionary; while other entries remain, the lock is unchanged.
                    _iduProjectNOCollisionDic.Remove(devId);

                    if (_iduProjectNOCollisionDic.Count == 0)
                    {
                        ((ILockUI)CAN.DevCmdCallback).UnLock();
                    }
                }
            }
            else
            {
                // A non-collision report for a key that is not stored does nothing.
                if (isCollision)
                {
                    if (group == 127)
                    {
                        ConflictedProjectNOInfo newItem = new ConflictedProjectNOInfo();
                        int pn = (int)dev.GetDoubleValue(0x1010);
                        // RelatedDevice is set only when the entry is created; later refreshes
                        // keep this first device object.
                        newItem.RelatedDevice = dev;
                        newItem.LastRefreshedTime = refreshedTime;
                        newItem.DispInfo = string.Format("{0}:{1}   {3}", pn, group - 126, ip, newItem.LastRefreshedTime.ToString(@"yyyy-MM-dd HH:mm:ss"));
                        _iduProjectNOCollisionDic.Add(devId, newItem);
                    }
                    else
                    {
                        ConflictedProjectNOInfo newItem = new ConflictedProjectNOInfo();
                        int pn = (int)dev.GetDoubleValue(0x1010);
                        newItem.RelatedDevice = dev;
                        newItem.LastRefreshedTime = refreshedTime;
                        newItem.DispInfo = string.Format("{0}:{1}   {3}", pn, group + 1, ip, newItem.LastRefreshedTime.ToString(@"yyyy-MM-dd HH:mm:ss"));
                        _iduProjectNOCollisionDic.Add(devId, newItem);
                    }
                }
            }
        }
    }
}
