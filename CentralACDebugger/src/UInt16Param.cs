/*
 * Decodes a two-byte unsigned value, optionally converts it, and stores it on the device. Two side
 * effects are keyed on DTNO 0x10. At position 0x10, for devices with addresses 0x20 to 0x6f, the
 * raw value becomes part of the device's display name. At position 4, for the device with address
 * 8, the raw value is stored in DeviceInfo._DevId. Both offset checks run before pos is advanced,
 * so they refer to where this value starts.
 */
namespace CentralACDebugger
{
    using InterfaceLib;
    using System;
    using System.IO;
    using System.Windows;

    public class UInt16Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

        public ParamItemMeta ItemMeta
        {
            get
            {
                return this._itemMeta;
            }
            set
            {
                this._itemMeta = value;
            }
        }

        public IJConverter XConverter
        {
            get
            {
                return this._converter;
            }
            set
            {
                this._converter = value;
            }
        }

        public UInt16Param()
        {
        }

        public UInt16Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }

        public UInt16Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            this.ItemMeta = paramItemMeta;
            this.XConverter = converter;
        }

        /// <summary>
        /// Marshals the removal onto the dispatcher with Invoke, so the calling thread blocks until
        /// the main window has handled it.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNO(int groupAddr, int projNO)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new RemoveIdleDevWithSameProjNODelegate(this.RemoveIdleDevWithSameProjNOInternal), new object[] { groupAddr, projNO });
            }
        }

        protected void RemoveIdleDevWithSameProjNOInternal(int groupAddr, int projNO)
        {
            if (Application.Current.MainWindow != null)
            {
                ((Application.Current.MainWindow as MWindow)).RemoveIdleDevWithSameProjNO(groupAddr, projNO);
            }
        }

        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            // ReadUInt16 takes the next two bytes, low byte first.
            ushort num = reader.ReadUInt16();
            if (this.XConverter != null)
            {
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, this.XConverter.Justify((double)num, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, (double)num, sampleTime);
            }
            if ((((this._itemMeta.DTNO == 0x10) && (pos == 0x10)) && (dev.DevInfo.IpAddress >= 0x20)) && (dev.DevInfo.IpAddress <= 0x6f))
            {
                if (App.DbgContext.IsRegistered)
                {
                    // The raw reading, not the converted one, goes into the name. Registered
                    // sessions also append the address; for example, prefix "U", reading 3 and
                    // address 40 give "U3 (IP:40)".
                    dev.DispName = string.Format("{0}{1} (IP:{2})", dev.DevMeta.DispPrefix, num, dev.DevInfo.IpAddress);
                }
                else
                {
                    dev.DispName = string.Format("{0}{1}", dev.DevMeta.DispPrefix, num);
                }
            }
            if (((this._itemMeta.DTNO == 0x10) && (pos == 4)) && (dev.DevInfo.IpAddress == 8))
            {
                DeviceInfo._DevId = num;
            }
            // Reports two consumed bytes and moves the shared offset past them.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer)
        {
        }

        public void EnCode(BinaryWriter writer, int dt)
        {
        }

        // Nested Types
        protected delegate void RemoveIdleDevWithSameProjNODelegate(int groupAddr, int projNO);
    }
}
