/*
 * Decodes two-byte fields of a device's raw data into doubles and records them on a Device. Each
 * class implements IRawDataCodec with one fixed formula. DeCode reads its bytes from the shared
 * BinaryReader and passes the result through the IJConverter when one is set. It then stores the
 * value with Device.AddDoubleValue under the item's DTNO, the field offset and the sample time,
 * advances the caller's pos and returns the number of bytes it used. Callers must keep pos in step
 * with the reader, since each codec adds exactly what it reads. Several classes also carry a
 * helper that hands the removal of idle devices with a given project number to the main window on
 * the UI thread.
 */
using System;
using System.IO;
using System.Windows;
using System.Data.OleDb;
using InterfaceLib;

namespace CentralACDebugger
{
    /// <summary>
    /// 备用参数格式
    /// 通用后台解析2个字节1字节解析成整数 1字节除以256为小数
    /// </summary>
    public class UInt16DecimalsDevide256Param : IRawDataCodec
    {
        /// <summary>
        /// Supplies the DTNO under which AddDoubleValue stores values. DeCode dereferences it, so
        /// it must be set before decoding; the parameterless constructor leaves it null.
        /// </summary>
        private ParamItemMeta _itemMeta;
        /// <summary>
        /// When set, each decoded value passes through its Justify before storage; when null,
        /// values are stored unchanged.
        /// </summary>
        private IJConverter _converter;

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
        public UInt16DecimalsDevide256Param() { }

        public UInt16DecimalsDevide256Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        /// <summary>
        /// Chains to the single-argument constructor, then attaches the converter.
        /// </summary>
        public UInt16DecimalsDevide256Param(ParamItemMeta paramItemMeta, IJConverter converter)
            : this(paramItemMeta)
        {
            this.XConverter = converter;
        }
        /// <summary>
        /// Treats the first byte as a fraction in 256ths and the second as the whole part, which
        /// equals the little-endian UInt16 divided by 256. Bytes 0x80, 0x19 give 25 + 128/256 =
        /// 25.5. Returns 2, the number of bytes consumed.
        /// </summary>
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            // Near the end of the stream ReadBytes returns fewer bytes, and the indexing below
            // then throws IndexOutOfRangeException rather than EndOfStreamException.
            byte[] buffer = reader.ReadBytes(2);
            double i = buffer[0];
            double d = buffer[1] + i / 256;
            if (this.XConverter != null)
            {
                // The byte cast keeps only the low 8 bits of pos, so an offset of 256 is recorded
                // as 0.
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            // Advances by exactly the bytes read, so the caller's next codec starts at the
            // following field.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer)
        { }
        public void EnCode(BinaryWriter writer, int dt)
        { }

        /// <summary>
        /// Dispatcher.Invoke runs the removal on the UI thread and blocks the calling thread until
        /// it finishes; with no WPF Application it does nothing.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNO(int groupAddr, int projNO)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new RemoveIdleDevWithSameProjNODelegate(this.RemoveIdleDevWithSameProjNOInternal), new object[] { groupAddr, projNO });
            }
        }
        /// <summary>
        /// The main window must be an MWindow: the as cast yields null otherwise, and the call then
        /// throws NullReferenceException.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNOInternal(int groupAddr, int projNO)
        {
            if (Application.Current.MainWindow != null)
            {
                (Application.Current.MainWindow as MWindow).RemoveIdleDevWithSameProjNO(groupAddr, projNO);
            }
        }
        /// <summary>
        /// Typed delegate so that Dispatcher.Invoke can bind the two ints from its object array.
        /// </summary>
        protected delegate void RemoveIdleDevWithSameProjNODelegate(int groupAddr, int projNO);

    }/// <summary>
    /// 参数格式
    /// 实发 整数 除以100 
    /// </summary>
    public class UInt16Devide100Param : IRawDataCodec
    {
        /// <summary>
        /// DTNO is read from this in DeCode, so it must be set first.
        /// </summary>
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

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
        /// <summary>
        /// Leaves ItemMeta null; set it before decoding.
        /// </summary>
        public UInt16Devide100Param() { }

        public UInt16Devide100Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        public UInt16Devide100Param(ParamItemMeta paramItemMeta, IJConverter converter)
            : this(paramItemMeta)
        {
            this.XConverter = converter;
        }
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            double d;
            // ReadUInt16 is little-endian: bytes 0xF6, 0x09 give 2550, stored as 25.5, and the
            // range is 0 to 655.35. Fewer than two remaining bytes throw EndOfStreamException.
            d = ((double)reader.ReadUInt16()) / 100;

            if (this.XConverter != null)
            {
                // The converter receives the scaled value, not the raw count.
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            // pos and the return value both count the two bytes read.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer, int data)
        { }

    }

    /// <summary>
    /// 参数格式
    /// 值减1000后除以10
    /// </summary>
    public class UInt16Minus1000Devide10Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

        public ParamItemMeta ItemMeta
        {
            get { return _itemMeta; }
            set { _itemMeta = value; }
        }

        /// <summary>
        /// No constructor of this class takes a converter, so one applies only when assigned
        /// through this property.
        /// </summary>
        public IJConverter XConverter
        {
            get { return _converter; }
            set { _converter = value; }
        }

        public UInt16Minus1000Devide10Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        /// <summary>
        /// Consumes 2 bytes: 1235 gives 23.5 and 900 gives -10.0.
        /// </summary>
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            // A ushort minus an int is computed as an int, so raw values below 1000 give negatives
            // instead of wrapping; the range is -100.0 to 6453.5.
            double d = ((double)(reader.ReadUInt16() - 1000)) / 10;

            if (this.XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            // Keeps pos aligned with the reader for the next field.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer, int data)
        { }
    }

    /// <summary>
    /// 参数格式
    /// 电表计数清零 除以3600
    /// </summary>
    public class UInt16Devide3600Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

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
        /// <summary>
        /// Leaves ItemMeta null; set it before decoding.
        /// </summary>
        public UInt16Devide3600Param() { }

        public UInt16Devide3600Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        public UInt16Devide3600Param(ParamItemMeta paramItemMeta, IJConverter converter)
            : this(paramItemMeta)
        {
            this.XConverter = converter;
        }
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            double d;
            // The raw count is divided by 3600: 7200 gives 2.0 and 1800 gives 0.5, and the largest
            // raw value, 65535, gives about 18.204.
            d = ((double)reader.ReadUInt16()) /3600 ;

            if (this.XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            // Two bytes consumed, matching the return value.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer, int data)
        { }

    }  

    /// <summary>
    /// 参数格式
    /// 内外温度修正  第一个int  第二个小数除以10或者100或者1000  需要接收端判定正负
    /// </summary>
    public class UInt16IntParam : IRawDataCodec
    {
        /// <summary>
        /// Applied to the combined value, after the whole and fractional parts are added.
        /// </summary>
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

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
        public UInt16IntParam() { }

        public UInt16IntParam(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        public UInt16IntParam(ParamItemMeta paramItemMeta, IJConverter converter)
            : this(paramItemMeta)
        {
            this.XConverter = converter;
        }
        /// <summary>
        /// The first byte holds the fractional digits and the second the whole part; the divisor
        /// depends on how many decimal digits the first byte has.
        /// </summary>
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {

            byte[] buffer = reader.ReadBytes(2);
            double i = buffer[0];
            // 0–9 are divided by 10, 10–99 by 100 and 100–255 by 1000. With a second byte of 20,
            // first bytes 5, 25 and 125 give 20.5, 20.25 and 20.125. Different raw bytes can map
            // to one value: 5 and 50 both give .5.
            if (i >= 0 && i < 10)
            {
                i = i / 10;
            }
            else if (i >= 10 && i < 100)
            {
                i = i / 100;

            }
            else
            {
                i = i / 1000;
            }
            // Both parts are unsigned, so the result is never negative and lies between 0 and
            // 255.255.
            double d = buffer[1] + i;
            
            if (this.XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer)
        { }
        public void EnCode(BinaryWriter writer, int dt)
        { }

        /// <summary>
        /// Marshals to the UI thread the same way as in UInt16DecimalsDevide256Param, blocking
        /// until done.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNO(int groupAddr, int projNO)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new RemoveIdleDevWithSameProjNODelegate(this.RemoveIdleDevWithSameProjNOInternal), new object[] { groupAddr, projNO });
            }
        }
        /// <summary>
        /// Requires the main window to be an MWindow.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNOInternal(int groupAddr, int projNO)
        {
            if (Application.Current.MainWindow != null)
            {
                (Application.Current.MainWindow as MWindow).RemoveIdleDevWithSameProjNO(groupAddr, projNO);
            }
        }
        protected delegate void RemoveIdleDevWithSameProjNODelegate(int groupAddr, int projNO);

    }    

    /// <summary>
    /// 参数格式
    /// 增焓PMV修正 #值减32768后除以3600
    /// </summary>
    public class UInt16Minus32768Multi1000Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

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
        public UInt16Minus32768Multi1000Param() { }

        public UInt16Minus32768Multi1000Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        public UInt16Minus32768Multi1000Param(ParamItemMeta paramItemMeta, IJConverter converter)
            : this(paramItemMeta)
        {
            this.XConverter = converter;
        }
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            double d;
            // Subtracts the midpoint 32768 to make the value signed, then divides by 3600: 32768
            // gives 0, 36368 gives 1.0 and 29168 gives -1.0, for a range of about -9.102 to 9.102.
            d = ((double)(reader.ReadUInt16() - 32768)) / 3600;

            if (this.XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            // Two bytes consumed; pos and the return value agree.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer)
        { }
        public void EnCode(BinaryWriter writer, int dt)
        { }

        /// <summary>
        /// Blocks the decoding thread until the UI thread has removed the devices.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNO(int groupAddr, int projNO)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new RemoveIdleDevWithSameProjNODelegate(this.RemoveIdleDevWithSameProjNOInternal), new object[] { groupAddr, projNO });
            }
        }
        protected void RemoveIdleDevWithSameProjNOInternal(int groupAddr, int projNO)
        {
            if (Application.Current.MainWindow != null)
            {
                (Application.Current.MainWindow as MWindow).RemoveIdleDevWithSameProjNO(groupAddr, projNO);
            }
        }
        protected delegate void RemoveIdleDevWithSameProjNODelegate(int groupAddr, int projNO);

    }

    /// <summary>
    /// 参数格式
    /// 风阀动作时间修正 #值减32768后除以100
    /// </summary>
    public class UInt16Minus32768Multi10Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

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
        public UInt16Minus32768Multi10Param() { }

        public UInt16Minus32768Multi10Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        public UInt16Minus32768Multi10Param(ParamItemMeta paramItemMeta, IJConverter converter)
            : this(paramItemMeta)
        {
            this.XConverter = converter;
        }
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            double d;
            // Uses the same 32768 offset but divides by 100: 32868 gives 1.0 and 32668 gives -1.0,
            // for a range of -327.68 to 327.67.
            d = ((double)(reader.ReadUInt16() - 32768)) / 100;

            if (this.XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            // pos moves past the two bytes just read.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer)
        { }
        public void EnCode(BinaryWriter writer, int dt)
        { }

        /// <summary>
        /// No-op when no WPF Application exists.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNO(int groupAddr, int projNO)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new RemoveIdleDevWithSameProjNODelegate(this.RemoveIdleDevWithSameProjNOInternal), new object[] { groupAddr, projNO });
            }
        }
        protected void RemoveIdleDevWithSameProjNOInternal(int groupAddr, int projNO)
        {
            if (Application.Current.MainWindow != null)
            {
                (Application.Current.MainWindow as MWindow).RemoveIdleDevWithSameProjNO(groupAddr, projNO);
            }
        }
        protected delegate void RemoveIdleDevWithSameProjNODelegate(int groupAddr, int projNO);

    }

    /// <summary>
    /// 参数格式
    /// (新blwy(修正)0-93度)
    /// </summary>
    public class UInt16Multi1000Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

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
        public UInt16Multi1000Param() { }

        public UInt16Multi1000Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        public UInt16Multi1000Param(ParamItemMeta paramItemMeta, IJConverter converter)
            : this(paramItemMeta)
        {
            this.XConverter = converter;
        }
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            double d;
            // Divides by 3600, as UInt16Devide3600Param does: 3600 gives 1.0 and 5400 gives 1.5.
            d = ((double)reader.ReadUInt16()) / 3600;

            if (this.XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            // Keeps pos aligned with the reader.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer)
        { }
        public void EnCode(BinaryWriter writer, int dt)
        { }

        /// <summary>
        /// Runs the removal synchronously on the UI thread.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNO(int groupAddr, int projNO)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new RemoveIdleDevWithSameProjNODelegate(this.RemoveIdleDevWithSameProjNOInternal), new object[] { groupAddr, projNO });
            }
        }
        protected void RemoveIdleDevWithSameProjNOInternal(int groupAddr, int projNO)
        {
            if (Application.Current.MainWindow != null)
            {
                (Application.Current.MainWindow as MWindow).RemoveIdleDevWithSameProjNO(groupAddr, projNO);
            }
        }
        protected delegate void RemoveIdleDevWithSameProjNODelegate(int groupAddr, int projNO);

    }
    
    /// <summary>
    /// 参数格式
    /// (新blwy(修正)0-93度)
    /// </summary>
    public class UInt16Multi10Param : IRawDataCodec
    {
        private ParamItemMeta _itemMeta;
        private IJConverter _converter;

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
        public UInt16Multi10Param() { }

        public UInt16Multi10Param(ParamItemMeta paramItemMeta)
        {
            this.ItemMeta = paramItemMeta;
        }
        public UInt16Multi10Param(ParamItemMeta paramItemMeta, IJConverter converter)
            : this(paramItemMeta)
        {
            this.XConverter = converter;
        }
        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker)
        {
            double d;
            // Divides by 100: 2550 gives 25.5 and 65535 gives 655.35.
            d = ((double)reader.ReadUInt16()) / 100;

            if (this.XConverter != null)
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, this.XConverter.Justify(d, false), sampleTime);
            }
            else
            {
                dev.AddDoubleValue(_itemMeta.DTNO, (byte)pos, d, sampleTime);
            }
            // Two bytes consumed, matching the return value.
            pos += 2;
            return 2;
        }

        public void EnCode(BinaryWriter writer)
        { }
        public void EnCode(BinaryWriter writer, int dt)
        { }

        protected void RemoveIdleDevWithSameProjNO(int groupAddr, int projNO)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new RemoveIdleDevWithSameProjNODelegate(this.RemoveIdleDevWithSameProjNOInternal), new object[] { groupAddr, projNO });
            }
        }
        /// <summary>
        /// Requires the main window to be an MWindow.
        /// </summary>
        protected void RemoveIdleDevWithSameProjNOInternal(int groupAddr, int projNO)
        {
            if (Application.Current.MainWindow != null)
            {
                (Application.Current.MainWindow as MWindow).RemoveIdleDevWithSameProjNO(groupAddr, projNO);
            }
        }
        protected delegate void RemoveIdleDevWithSameProjNODelegate(int groupAddr, int projNO);

    }
}
