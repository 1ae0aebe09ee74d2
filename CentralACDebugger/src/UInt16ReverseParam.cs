/*
 * Decodes a two-byte big-endian unsigned integer, optionally adjusts it through
 * XConverter.Justify, and stores it on the device as a double at slot pos. Two bytes are consumed
 * and pos advances by two, matching the returned count.
 */
using System;
using System.IO;
using InterfaceLib;

namespace CentralACDebugger
{
    public class UInt16ReverseParam : IRawDataCodec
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

        public UInt16ReverseParam(){}
        public UInt16ReverseParam(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }
        public UInt16ReverseParam(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }
        public int DeCode(System.IO.BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            var ret = new Byte[] { 0, 0 };

            ret = reader.ReadBytes(2);
            // The first byte is the high byte: 0x01, 0x2C give 256 + 44 = 300, and the result
            // stays within 0 to 65535.
            int data = (ret[0] << 8) + ret[1];
            
            if (XConverter != null)
            {
                // Slot numbers are passed as a byte, so only the low eight bits of pos reach the
                // device; for example, pos 300 becomes 44.
                dev.AddDoubleValue(_itemMeta.DTNO, (Byte)pos, XConverter.Justify(data), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (Byte)pos, data, sampleTime);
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
