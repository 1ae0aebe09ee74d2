/*
 * Decodes a two-byte fixed-point value, with the high byte as the whole part and the low byte as
 * 1/256 fractions. The result is rounded to two decimals and recorded on the device, optionally
 * passed through XConverter.Justify first. Each call consumes two bytes and advances pos by two.
 */
using System;
using System.IO;
using InterfaceLib;

namespace CentralACDebugger
{
    public class CFloatParamBase256 : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;

        public ParamItemMeta ItemMeta
        {
            get { return _itemMeta; }
            set { _itemMeta = value; }
        }

        private IJConverter _converter;

        public IJConverter XConverter
        {
            get { return _converter; }
            set { _converter = value; }
        }

        public CFloatParamBase256() { }

        public CFloatParamBase256(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }

        public CFloatParamBase256(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }

        /// <summary>
        /// Example: indexValue 0x0155 gives 1 + 85/256 = 1.33203125, which rounds to 1.33. Stream
        /// bytes 80 1A give 0x1A80, so 26 + 128/256 = 26.5.
        /// </summary>
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            ushort indexValue = reader.ReadUInt16();
            double value = (double)(indexValue >> 8) + (double)(indexValue & 0xFF) / 256.0;
            // Math.Round here uses its default banker's rounding to two decimals, before any
            // converter sees the value.
            value = Math.Round(value, 2);

            if (XConverter != null)
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)(pos), XConverter.Justify(value, false), sampleTime);//!WithAD:Only Calculate
            else
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)(pos), value, sampleTime);//!WithAD:Only Add

            // pos must advance by exactly the two bytes read so that the next codec reads at the
            // right offset.
            pos += 2;

            return 2;
        }


        public void EnCode(BinaryWriter writer)
        {

        }

        public void EnCode(BinaryWriter writer, int data)
        {

        }

    }
}
