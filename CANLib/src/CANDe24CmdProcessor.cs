using System;
using System.Linq;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Builds the 24 (clock) frame in a static shared buffer, in the layout FuncCodex24 reads:
    /// year, month, day, hour, minute, second in BCD, then the weekday (0 is Sunday).
    /// </summary>
    public class CANDe24CmdProcessor
    {
        protected static readonly int _can2AddrPos = 4;
        protected static readonly int _dataBeginPos = 7;
        protected static readonly int _checksumPos = 14;

        /// <summary>
        /// 16 bytes: 7 clock bytes at 7 to 13 and the checksum at 14, covering bytes 2 to 13.
        /// </summary>
        private static byte[] _bytesData = new byte[] { 0xaa, 0xaa, 0x87, 0x24, 0x00, 0x08, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xff };

        /// <summary>
        /// 封帧: the date comes from date, the time from hour, minute and second.
        /// </summary>
        public static void CreateFrame(IDeviceGroupCallback iDevGroupCallback, DateTime date, byte hour, byte minute, byte second)
        {
            _bytesData[_can2AddrPos] = (byte)iDevGroupCallback.Addr;    //can2地址
            _bytesData[_dataBeginPos] = ToBCD(date.Year % 100);
            // Bit 7 of the month byte marks a year of the 1900s.
            _bytesData[_dataBeginPos + 1] = (byte)(ToBCD(date.Month) | (date.Year < 2000 ? 0x80 : 0x00));
            _bytesData[_dataBeginPos + 2] = ToBCD(date.Day);
            _bytesData[_dataBeginPos + 3] = ToBCD(hour);
            _bytesData[_dataBeginPos + 4] = ToBCD(minute);
            _bytesData[_dataBeginPos + 5] = ToBCD(second);
            _bytesData[_dataBeginPos + 6] = (byte)date.DayOfWeek;
            _bytesData[_checksumPos] = ProtUtil.CalXORChecksumMatch(_bytesData, 2, 13);
            iDevGroupCallback.OutputCmd(_bytesData.ToArray());
        }

        private static byte ToBCD(int val)
        {
            return (byte)((val / 10) << 4 | (val % 10));
        }
    }
}
