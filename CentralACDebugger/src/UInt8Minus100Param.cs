/*
 * Decodes a single byte with 100 subtracted. The result optionally passes through the converter
 * and is stored on the device as a double under the item's DTNO and the current position.
 */
namespace CentralACDebugger
{
    using InterfaceLib;
    using System;
    using System.IO;

    public class UInt8Minus100Param : IRawDataCodec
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

        public UInt8Minus100Param()
        {
        }

        public UInt8Minus100Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }

        public UInt8Minus100Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            this.ItemMeta = paramItemMeta;
            this.XConverter = converter;
        }

        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            // The subtraction is done in int, so the range is -100 to 155; raw 75 gives -25 and
            // raw 0 gives -100.
            int num = reader.ReadByte() - 100;
            if (this.XConverter != null)
            {
                // The converter receives the shifted value, not the raw byte, and the byte cast of
                // pos wraps offsets above 255.
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, this.XConverter.Justify((double)num, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, (double)num, sampleTime);
            }
            // One byte is consumed: the offset moves by one and 1 is returned so the caller can
            // track progress.
            pos++;
            return 1;
        }

        public void EnCode(BinaryWriter writer, int data)
        {
        }
    }
}
