/*
 * Decodes a single byte and doubles it. The result optionally passes through the converter and is
 * stored on the device as a double under the item's DTNO and the current position.
 */
namespace CentralACDebugger
{
    using InterfaceLib;
    using System;
    using System.IO;

    public class UInt8Multi2Param : IRawDataCodec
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

        public UInt8Multi2Param()
        {
        }

        public UInt8Multi2Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }

        public UInt8Multi2Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            this.ItemMeta = paramItemMeta;
            this.XConverter = converter;
        }

        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            // Multiplication is done in int before widening, so results run from 0 to 510 in steps
            // of 2; raw 60 gives 120.
            double num = (int)(reader.ReadByte() * 2);
            if (this.XConverter != null)
            {
                // The converter receives the doubled value, not the raw byte, and the byte cast of
                // pos wraps offsets above 255.
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, this.XConverter.Justify(num, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, num, sampleTime);
            }
            // Consumes one byte, so the offset and the returned count both move by one.
            pos++;
            return 1;
        }

        public void EnCode(BinaryWriter writer, int data)
        {
        }
    }
}
