/*
 * Decodes a 6-byte unsigned value from a BinaryReader into a double and stores it on the device
 * under the item's DTNO at the current position. It advances the position by 6 whether or not
 * decoding succeeds. Encoding is not supported. ItemMeta must be set through a constructor or the
 * property before DeCode runs.
 */
using System;
using System.IO;

using InterfaceLib;

namespace CentralACDebugger
{	
	public class UBytes6Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;
        
        #region IRawDataCodec 实现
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

        public UBytes6Param()
            : base()
        { }

        public UBytes6Param(ParamItemMeta paramItemMeta) : this()
        {
            this.ItemMeta = paramItemMeta;
        }

        public UBytes6Param(ParamItemMeta paramItemMeta, IJConverter converter)
            : this()
        {
            this.ItemMeta = paramItemMeta;
            this.XConverter = converter;
        }

        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            // ReadBytes returns fewer bytes near the end of the stream; BlockCopy then throws
            // ArgumentException, which is caught below.
            byte[] dest = reader.ReadBytes(6);
            byte[] temp = new byte[8];
            try
            {
                // The 6 bytes fill the low end of a zeroed 8-byte buffer, which is then read as an
                // unsigned integer in machine byte order.
                Buffer.BlockCopy(dest, 0, temp, 0, 6);
                // With bytes 01 02 03 04 05 06 on a little-endian machine, the result is
                // 0x060504030201, which is 6618611909121.
                double value = (double)BitConverter.ToUInt64(temp, 0);
                // The position is cast to byte, so values above 255 wrap: 260 becomes 4.
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, value, sampleTime);
            }
            catch (ArgumentException ex)
            {
                AppDebugInfoHelper.WriteLine(DateTime.Now.ToLongTimeString() + String.Format(" src length is:{0}; dev addr {1}  ", dest.Length, dev.DispName) + ex.Message);
                // Dumping the whole buffer requires the reader's base stream to be a MemoryStream.
                AppDebugInfoHelper.WriteStream((reader.BaseStream as MemoryStream).ToArray()); 
            }


            // The position moves by 6 and 6 is returned even after a failure, so the caller stays
            // aligned with the next field.
            pos += 6;

            return 6;
        }

        public void EnCode(BinaryWriter writer, int data)
        {
            // This item can only be decoded; every EnCode call throws.
            throw new NotSupportedException();
        }
        #endregion


    }	
}
