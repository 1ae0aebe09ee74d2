/*
 * Decodes one parameter stored as a two-byte little-endian unsigned value and records it on the
 * device under the item's DTNO and byte position, passing it through the converter first when one
 * is set. Both EnCode overloads write nothing. The class also carries helpers that forward removal
 * of idle devices sharing a project number to the main window on the UI thread.
 */
using System;
using InterfaceLib;
using System.IO;
using System.Windows;

namespace CentralACDebugger
{
    public class UInt16Multi256Param : IRawDataCodec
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

        public UInt16Multi256Param( )
        {
        }

        public UInt16Multi256Param( ParamItemMeta paramItemMeta )
        {
            ItemMeta = paramItemMeta;
        }

        public UInt16Multi256Param( ParamItemMeta paramItemMeta, IJConverter converter )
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
            byte[] datas = reader.ReadBytes( 2 );
            // Low byte first: bytes 0x34, 0x12 give 52 + 18 * 256 = 4660, so values range from 0
            // to 65535. Two bytes must remain in the stream.
            double value = datas[0] + datas[1] * 256;

            if ( XConverter != null )
                dev.AddDoubleValue( _itemMeta.DTNO, ( byte ) pos, XConverter.Justify( value, false ), sampleTime );
            else
                dev.AddDoubleValue( _itemMeta.DTNO, ( byte ) pos, value, sampleTime );
            // Advances the caller's offset by the bytes consumed, which is also the return value.
            pos += 2;

            return 2;
        }

        public void EnCode( BinaryWriter writer )
        {
            
        }

        public void EnCode( BinaryWriter writer, int dt )
        {
            
        }
        protected delegate void RemoveIdleDevWithSameProjNODelegate( int groupAddr, int projNO );
        protected void RemoveIdleDevWithSameProjNO( int groupAddr, int projNO )
        {
            // Invoke is synchronous, so the caller waits until the UI thread has run the removal;
            // without a WPF Application nothing happens.
            if ( Application.Current != null )
                Application.Current.Dispatcher.Invoke( new RemoveIdleDevWithSameProjNODelegate( RemoveIdleDevWithSameProjNOInternal ),
                                                           groupAddr, projNO );
        }

        protected void RemoveIdleDevWithSameProjNOInternal( int groupAddr, int projNO )
        {
            if ( Application.Current.MainWindow != null )
                ( Application.Current.MainWindow as MWindow ).RemoveIdleDevWithSameProjNO( groupAddr, projNO );
        }
        #endregion
    }
}
