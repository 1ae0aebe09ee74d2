/*
 * Holds the identity and status of one device: its versions, id, IP address, group number, last
 * sample time and active flag. Device reads and writes these values, and ShallowCopy gives
 * Device's copy constructor an independent snapshot.
 */
using System;

namespace InterfaceLib
{
    public class DeviceInfo
    {
        public static ushort _DevId=0;
        public string TemplateVersion
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        public ushort Id
        {
            get;
            set;
        }

        public byte IpAddress
        {
            get;
            set;
        }

        public int GroupNO
        {
            get;
            set;
        }

        public DateTime SampleTime
        {
            get;
            set;
        }

        public bool IsActive
        {
            get;
			set;
        }

        public bool HasInitialized
        {
            // True only when both version strings are something other than string.Empty and Id is
            // not zero. The comparison is with string.Empty only, so a null version also passes.
            get { return TemplateVersion != string.Empty && Version != string.Empty && Id != 0; }
        }

        public DeviceInfo ShallowCopy()
        {
            // MemberwiseClone copies every field. All of them are value types or strings, so
            // setting a property on the copy does not change the original.
            return (DeviceInfo)this.MemberwiseClone();
        }
    }
}
