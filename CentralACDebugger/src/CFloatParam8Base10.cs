/*
 * Decodes a single byte as a value in tenths and records it on the device, optionally through
 * XConverter.Justify. Each call consumes one byte and advances pos by one.
 */
using System;
using System.IO;
using InterfaceLib;

namespace CentralACDebugger
{
    public class CFloatParam8Base10 : IRawDataCodec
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

        public CFloatParam8Base10() { }

        public CFloatParam8Base10(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }

        public CFloatParam8Base10(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }

        /// <summary>
        /// Example: byte 235 gives 235 / 10.0 = 23.5. The range is 0 to 25.5 in steps of 0.1.
        /// </summary>
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            int value = (int)(reader.ReadByte());
            double dvalue = (double)value / 10.0;

            // The device slot is (byte)pos under _itemMeta.DTNO, so ItemMeta must be set and pos
            // wraps at 256. With no converter, the raw tenths value is stored.
            if (XConverter != null)
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)(pos), XConverter.Justify(dvalue, false), sampleTime);//!WithAD:Only Calculate
            else
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)(pos), dvalue, sampleTime);//!WithAD:Only Add

            // This advance keeps the shared position in step with the single byte just read.
            pos += 1;

            return 1;
        }


        public void EnCode(BinaryWriter writer)
        {

        }

        public void EnCode(BinaryWriter writer, int data)
        {

        }

    }
}
