/*
 * Decodes one unsigned 16-bit field from the reader, passes it through XConverter when one is set,
 * and records the result as a double on the device under the type number given at construction.
 */
using InterfaceLib;
using System.IO;
namespace P7ELib {
    public class UInt16NullDevParam : InterfaceLib.IRawDataCodec {
        private InterfaceLib.ParamItemMeta _itemMeta;
        /// <summary>
        /// 数据项类目
        /// </summary>
        public InterfaceLib.ParamItemMeta ItemMeta { get { return _itemMeta; }
            set{ _itemMeta = value; }
        }
        /// <summary>
        /// 数据项转换器
        /// </summary>
        private InterfaceLib.IJConverter _converter;
        public InterfaceLib.IJConverter XConverter { get { return _converter; }
            set { _converter = value; }
        }
        private byte _dtNO;

        public UInt16NullDevParam(byte dtNO) {
            _dtNO = dtNO;
        }

        /// <summary>
        /// BinaryReader reads the value little-endian; pos is cast to byte for the record key, so a
        /// pos of 258 is stored as 2.
        /// </summary>
        public int DeCode(System.IO.BinaryReader reader, InterfaceLib.Device dev, ref int pos, System.DateTime sampleTime, InterfaceLib.IDataPeek peeker) {
            ushort data = reader.ReadUInt16();
            if (XConverter != null)
                dev.AddDoubleValue(_dtNO, (byte)pos, XConverter.Justify(data, false), sampleTime);
            else
                dev.AddDoubleValue(_dtNO, (byte)pos, data, sampleTime);
            // pos advances by the two bytes consumed, and the same count is returned.
            pos += 2;
            return 2;
        }
        public void EnCode(System.IO.BinaryWriter writer) {
        }

        public void EnCode(System.IO.BinaryWriter writer, int dt) {
        }
    }
}
