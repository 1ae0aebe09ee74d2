/*
 * Decodes a two-byte unsigned value and divides it by ten. The result optionally passes through
 * the converter and is stored on the device under the item's DTNO and the current position.
 */
namespace CentralACDebugger
{
    using InterfaceLib;
    using System;
    using System.IO;

    public class UInt16Devide10Param : IRawDataCodec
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

        public UInt16Devide10Param()
        {
        }

        public UInt16Devide10Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }

        public UInt16Devide10Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            this.ItemMeta = paramItemMeta;
            this.XConverter = converter;
        }

        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            // ReadUInt16 takes the low byte first, and the division is done in double, so raw 235
            // gives 23.5 rather than 23.
            double num = ((double)reader.ReadUInt16()) / 10.0;
            if (this.XConverter != null)
            {
                // The position is cast to byte, so offsets above 255 wrap when used as the value's
                // key.
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, this.XConverter.Justify(num, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, num, sampleTime);
            }
            // Advances the shared offset by the two bytes consumed and reports the same count to
            // the caller.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer, int data)
        {
        }
    }
}
