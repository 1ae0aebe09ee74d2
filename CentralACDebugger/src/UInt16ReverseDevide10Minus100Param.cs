/*
 * Decodes a two-byte big-endian unsigned value, scales it by a tenth and offsets it by minus 100.
 * The result is optionally adjusted through XConverter.Justify and stored on the device as a
 * double at slot pos. Two bytes are consumed and pos advances by two.
 */
using System.IO;
using InterfaceLib;
using System;

namespace CentralACDebugger
{
    public class UInt16ReverseDevide10Minus100Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;
        #region IRawDataCodec 成员

        public ParamItemMeta ItemMeta
        {
            get { return _itemMeta; }
            set { _itemMeta = value; }
        }

        public IJConverter XConverter
        {
            get { return _converter; }
            set { _converter = value; }
        }

        public UInt16ReverseDevide10Minus100Param(){}
        public UInt16ReverseDevide10Minus100Param(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }
        public UInt16ReverseDevide10Minus100Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }
        public int DeCode(System.IO.BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            var ret = new Byte[] { 0, 0 };

            ret = reader.ReadBytes(2);
            // The first byte is the high byte. Example: 0x04, 0xB0 give 1200, then 1200 / 10 - 100
            // = 20; the full range is -100.0 to 6453.5.
            float temp = ((ret[0] << 8) + ret[1]) / 10f - 100;
            if (XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (Byte)pos, XConverter.Justify(temp), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (Byte)pos, temp, sampleTime);
            }
            pos += 2;
            return 2;
        }
        public void EnCode(System.IO.BinaryWriter writer, int data)
        {

        }

        #endregion
    }
}
