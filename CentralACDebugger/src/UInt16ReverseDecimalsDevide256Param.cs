/*
 * Decodes a two-byte fixed-point value whose first byte is the whole part and whose second byte is
 * the fraction in 256ths. The value is optionally passed through XConverter.Justify and stored on
 * the device as a double at slot pos. Two bytes are consumed and pos advances by two.
 */
using System;
using System.IO;
using InterfaceLib;

namespace CentralACDebugger
{
    public class UInt16ReverseDecimalsDevide256Param : IRawDataCodec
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

        public UInt16ReverseDecimalsDevide256Param(){}
        public UInt16ReverseDecimalsDevide256Param(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }
        public UInt16ReverseDecimalsDevide256Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            // If fewer than two bytes remain, ReadBytes returns a shorter array and indexing it
            // throws.
            Byte[] ret = reader.ReadBytes(2);
            double temp1 = ret[1];
            // Example: bytes 25 and 128 give 25 + 128/256 = 25.5; the fraction is always below 1,
            // so results range from 0 to about 255.996.
            double retd = ret[0] + (temp1 / 256);
            if (XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (Byte)pos, XConverter.Justify(retd), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (Byte)pos, retd, sampleTime);
            }
            pos += 2;
            return 2;
        }
        public void EnCode(System.IO.BinaryWriter writer)
        {


        }
        public void EnCode(System.IO.BinaryWriter writer, int dt)
        {

        }
        #endregion
    }
}
