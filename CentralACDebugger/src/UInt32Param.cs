/*
 * Decodes an unsigned 32-bit parameter from a binary stream and stores it in the device as a
 * double, first passing it through the converter when one is set. The constructors only set the
 * metadata and the converter. DeCode reads ItemMeta's DTNO, so ItemMeta must be set before
 * decoding.
 */
namespace CentralACDebugger
{
    using InterfaceLib;
    using System;
    using System.IO;

    /// <summary>
    /// Reads a 32-bit unsigned value; double holds every UInt32 exactly.
    /// </summary>
    public class UInt32Param : IRawDataCodec
    {
        /// <summary>
        /// Gives the DTNO under which each decoded value is stored.
        /// </summary>
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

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

        public UInt32Param()
        {
        }

        public UInt32Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }

        public UInt32Param(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            this.ItemMeta = paramItemMeta;
            this.XConverter = converter;
        }

        /// <summary>
        /// Both branches read the same 4 bytes; only the stored value differs by the converter.
        /// </summary>
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            if (this.XConverter != null)
            {
                double value = (double)reader.ReadUInt32();
                // The position is cast to a byte, so positions above 255 wrap; for example, 256 is
                // stored as 0.
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, this.XConverter.Justify(value, false), sampleTime);
            }
            else
            {
                double value = (double)reader.ReadUInt32();
                dev.AddDoubleValue(this._itemMeta.DTNO, (byte)pos, value, sampleTime);
            }
            // Moves the caller's position past the bytes read so the next codec starts after them;
            // for example, 8 becomes 12.
            pos += 4;
            return 4;
        }

        public void EnCode(BinaryWriter writer, int data)
        {
        }
    }
}
