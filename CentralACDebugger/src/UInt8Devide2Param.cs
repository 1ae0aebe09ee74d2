/*
 * Decodes a parameter stored as one unsigned byte in half units and stores the halved value on the
 * device under the item's DTNO and byte position, through the converter when one is set; EnCode
 * writes nothing.
 */
using System;
using InterfaceLib;
using System.IO;

namespace CentralACDebugger
{
    public class UInt8Devide2Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        public ParamItemMeta ItemMeta
        {
            get { return _itemMeta; }
            set { _itemMeta = value; }
        }

        private IJConverter _converter;
        public IJConverter XConverter
        {
            get { return _converter; }
            set { _converter = value; }
        }

        public UInt8Devide2Param( )
        {
        }

        public UInt8Devide2Param( ParamItemMeta paramItemMeta )
        {
            ItemMeta = paramItemMeta;
        }

        public UInt8Devide2Param( ParamItemMeta paramItemMeta, IJConverter converter )
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }

        #region IRawDataCodec 成员

        public int DeCode( BinaryReader reader,
                           Device dev,
                           ref int pos,
                           DateTime sampleTime,
                           IDataPeek peeker )
        {
            // A raw byte of 45 gives 22.5; the range is 0 to 127.5 in steps of 0.5.
            double value = reader.ReadByte( ) * 0.5;
            if ( XConverter != null )
                dev.AddDoubleValue( _itemMeta.DTNO, ( byte ) pos, XConverter.Justify( value, false ), sampleTime );
            else
                dev.AddDoubleValue( _itemMeta.DTNO, ( byte ) pos, value, sampleTime );
            // One byte is consumed, so the offset and the return value both move by one.
            pos++;

            return 1;
        }

        public void EnCode( BinaryWriter writer, int data )
        {
            
        }

        #endregion
    }
}
