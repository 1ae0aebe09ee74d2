/*
 * Splits one byte into bit fields described by the item's metadata. Each field is stored on the
 * device as a separate value at slot pos plus the field's bit position. The method consumes one
 * byte but always advances pos by eight, reserving eight slots.
 */
using System;
using System.IO;
using InterfaceLib;

namespace CentralACDebugger
{
    public class UInt8CombineParam : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;
        #region IRawDataCodec 成员

        public static bool datacheck = false;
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

        public UInt8CombineParam(){}
        public UInt8CombineParam(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }
        public UInt8CombineParam(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }
        public int DeCode(System.IO.BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            Byte ret = reader.ReadByte();
            // Without field definitions the byte is still consumed and its eight slots skipped, so
            // later items keep their positions.
            if (_itemMeta.ValueFields == null)
            {
                pos += 8;
                return 1;
            }

            foreach (var fields in _itemMeta.ValueFields[0])
            {
                // The mask keeps the low Item1 + 1 bits, then the shift drops the bits below the
                // field's start. Example: byte 182 (10110110), key 2, Item1 3: 182 & 15 = 6, and 6
                // >> 2 = 1.
                var fieldValue = (ret & ((byte)Math.Pow(2, _itemMeta.CompDispContents[fields.Key].Item1 + 1) - 1)) >> fields.Key;
                var dtno = _itemMeta.DTNO;
                var destPos = (byte)(pos + fields.Key);
                dev.AddDoubleValue(dtno, destPos, fieldValue, sampleTime);
            }
            pos += 8;
            return 1;
        }
        public void EnCode(System.IO.BinaryWriter writer, int data)
        {

        }

        #endregion
    }
}
