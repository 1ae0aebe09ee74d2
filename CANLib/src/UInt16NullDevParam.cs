/*
 * Decodes an unsigned 16-bit value from a device data stream into a double and stores it on the
 * device under the data type number given to the constructor, passed through XConverter.Justify
 * when a converter is set.
 */
using System;
using System.IO;
using System.Windows;
using InterfaceLib;

namespace CANLib
{
    public class UInt16NullDevParam : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;
        /// <summary>
        /// Data type number passed to AddDoubleValue with every decoded value.
        /// </summary>
        private byte _dtNO;
        
        #region IDevice接口实现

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
        #endregion

        public UInt16NullDevParam(byte dtNO)
        {
            _dtNO = dtNO;
        }

        #region IDataCodec接口实现
        /// <summary>
        /// Reads two bytes little-endian (0x34 0x12 gives 4660) and stores the value at index
        /// (byte)pos, which wraps above 255, so pos 258 stores at 2. It then advances pos by 2 and
        /// returns 2 as the number of bytes consumed.
        /// </summary>
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)//在此函数之前必须已经检查过
        {
            ushort rawValue = reader.ReadUInt16();

            if (XConverter != null)
            {
                dev.AddDoubleValue(_dtNO, (byte)pos, XConverter.Justify(rawValue, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_dtNO, (byte)pos, (double)rawValue, sampleTime);
            }
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer)
        {
        }

        public void EnCode(BinaryWriter writer, int dt)
        {
        }
        #endregion
    }
}
