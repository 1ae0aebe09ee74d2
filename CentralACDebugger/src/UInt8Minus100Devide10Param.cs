/*
 * Reads one unsigned byte, subtracts 100 and divides by ten, then optionally adjusts the result
 * through XConverter.Justify. The value is stored on the device as a double at slot pos. One byte
 * is consumed and pos moves by one.
 */
using System.IO;
using InterfaceLib;
using System;

namespace CentralACDebugger
{
    public class UInt8Minus100Devide10Param : IRawDataCodec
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

        public UInt8Minus100Devide10Param(){}
        public UInt8Minus100Devide10Param(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }
        public UInt8Minus100Devide10Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }
        public int DeCode(System.IO.BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            //读字节
            double data = (reader.ReadByte() - 100) / 10.0;
            //计算值
            if (XConverter != null)
            {

                // The subtraction happens on the integer before dividing, so bytes below 100 give
                // negatives: byte 75 gives -2.5, byte 180 gives 8.0, and the full range is -10.0
                // to 15.5.
                dev.AddDoubleValue(_itemMeta.DTNO, (Byte)pos, XConverter.Justify(data), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (Byte)pos, data, sampleTime);
            }
            //移动指针
            pos += 1;
            return 1;
        }
        public void EnCode(System.IO.BinaryWriter writer, int data)
        {

        }

        #endregion
    }
}
