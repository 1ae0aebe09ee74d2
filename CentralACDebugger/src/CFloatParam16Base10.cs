/*
 * Decodes one two-byte parameter value from the incoming stream into a double and records it on
 * the device. The second byte read is the whole part and the first byte is tenths, because
 * ReadUInt16 is little-endian. When XConverter is set, the value goes through XConverter.Justify
 * before it is stored. Each call advances pos by two.
 */
using System;
using System.IO;
using InterfaceLib;

namespace CentralACDebugger
{
    public class CFloatParam16Base10 : IRawDataCodec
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

        public CFloatParam16Base10() { }

        public CFloatParam16Base10(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }

        public CFloatParam16Base10(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }

        /// <summary>
        /// Example: stream bytes 05 1A give indexValue 0x1A05, so the value is 26 + 5/10 = 26.5.
        /// The low byte is not limited to 0-9, so 0x01FF gives 1 + 25.5 = 26.5 as well.
        /// </summary>
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            ushort indexValue = reader.ReadUInt16();
            double value = (double)(indexValue >> 8) + (double)(indexValue & 0xFF) / 10.0;

            // The item is stored under _itemMeta.DTNO at position (byte)pos, so only the low 8
            // bits of pos are kept. ItemMeta must be set before decoding.
            if (XConverter != null)
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)(pos), XConverter.Justify(value, false), sampleTime);//!WithAD:Only Calculate
            else
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)(pos), value, sampleTime);//!WithAD:Only Add

            // pos and the return value must both match the two bytes consumed, or later codecs
            // would read from the wrong offset.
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
