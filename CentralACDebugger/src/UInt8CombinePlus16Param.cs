/*
 * Splits one byte into bit fields from the item's metadata and stores each one on the device at
 * slot pos plus its bit position. Every field value is raised by 16 before it is stored. One byte
 * is consumed, while pos always advances by eight.
 */
using System;
using System.IO;
using InterfaceLib;

namespace CentralACDebugger
{
    public class UInt8CombinePlus16Param : IRawDataCodec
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

        public UInt8CombinePlus16Param(){}
        public UInt8CombinePlus16Param(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }
        public UInt8CombinePlus16Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }
        public int DeCode(System.IO.BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            Byte ret = reader.ReadByte();
            // Missing field definitions still consume the byte and skip eight slots, so following
            // items keep their positions.
            if (_itemMeta.ValueFields == null)
            {
                pos += 8;
                return 1;
            }

            foreach (var fields in _itemMeta.ValueFields[0])
            {
                // The mask keeps the low Item1 + 1 bits and the shift drops those below the key.
                // Example: byte 0x0F, key 0, Item1 1: 15 & 3 = 3, stored as 3 + 16 = 19.
                var fieldValue = (ret & ((byte)Math.Pow(2, _itemMeta.CompDispContents[fields.Key].Item1 + 1) - 1)) >> fields.Key;
                var dtno = _itemMeta.DTNO;
                var destPos = (byte)(pos + fields.Key);
                dev.AddDoubleValue(dtno, destPos, fieldValue + 16, sampleTime);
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
