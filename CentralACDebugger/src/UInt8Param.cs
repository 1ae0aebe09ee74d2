/*
 * Decodes a single unsigned byte without scaling, so values run from 0 to 255 before conversion.
 * The value optionally passes through the converter and is stored on the device as a double under
 * the item's DTNO and the current position.
 */
namespace CentralACDebugger
{
    using InterfaceLib;
    using System;
    using System.IO;

    public class UInt8Param : IRawDataCodec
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

        public UInt8Param()
        {
        }

        public UInt8Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }

        public UInt8Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            this.ItemMeta = paramItemMeta;
            this.XConverter = converter;
        }

        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            byte num = reader.ReadByte();
            if (this.XConverter != null)
            {
                // Justify gets the raw byte as a double. Without a converter, the byte is stored
                // directly and widened implicitly.
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, this.XConverter.Justify((double)num, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, num, sampleTime);
            }
            // The offset advances by the one byte read and the return value matches, keeping the
            // caller's position in step with the reader.
            pos++;
            return 1;
        }

        public void EnCode(BinaryWriter writer, int data)
        {
        }
    }
}
