/*
 * Decodes one byte of a device frame as an ASCII character and records it on the device as a
 * string value under the item's DTNO at slot pos. If decoding throws an ArgumentException, it logs
 * the details and dumps the buffer instead. Either way one byte is consumed and pos moves by one.
 */
using System;
using System.IO;
using InterfaceLib;
using System.Text;

namespace CentralACDebugger
{
    public class UBytes1Param : IRawDataCodec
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

        public UBytes1Param(){}
        public UBytes1Param(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }
        public UBytes1Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }

        public int DeCode(System.IO.BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            //读字节
            var bytes = reader.ReadBytes(1);
            try
            {
                //解析ASCII码
                var strs = System.Text.Encoding.ASCII.GetString(bytes);
                //添加Device状态值
                dev.AddStringValue(_itemMeta.DTNO, (Byte)pos, strs, sampleTime);
            }
            catch (ArgumentException ax)
            {
                AppDebugInfoHelper.WriteLine(DateTime.Now.ToLongTimeString() + string.Format(" src length is:{0}; dev addr {1}  ", bytes.Length, dev.DispName) + ax.Message);
                // Expects the reader's base stream to be a MemoryStream so the whole frame buffer
                // can be dumped for inspection.
                AppDebugInfoHelper.WriteStream((reader.BaseStream as MemoryStream).ToArray());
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
