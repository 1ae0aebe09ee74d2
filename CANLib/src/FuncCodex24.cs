/*
 * Decodes a clock frame and publishes it as display text. It reads three address bytes and then
 * seven packed-decimal bytes for year, month, day, hour, minute, second and weekday. The result
 * goes to iDevs.UpdateCurrentClock under the fixed device address 127. It also checks the decoded
 * date, hour and minute against local time and sets inRange to true once a frame falls inside the
 * tolerance; the method never sets it back to false. CreateFC24Instance hands out one shared
 * instance, so inRange keeps its value across frames.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.IO;

using InterfaceLib;

namespace CANLib
{
    public class TimeAdjEventArgs : EventArgs
    {
        public bool InRange { get; set; }
    }
    public class FuncCodex24 : FuncCodeXBase
    {
        public delegate void TimeAdjustHandler(object sender, TimeAdjEventArgs timeAdjEventArgs);

        /// <summary>
        /// Once ReadInternal sets this to true it stays true, because the method assigns it only
        /// while the current value is false.
        /// </summary>
        public bool inRange = false;

        private int adjustCount = 0;

        Dictionary<int, bool> acTimeAdjSignDic = new Dictionary<int, bool>();

        private int AdjustCount
        {
            get { return adjustCount; }
            set { adjustCount = value; }
        }

        private static FuncCodex24 fc24;

        private FuncCodex24()
        {
        }

        /// <summary>
        /// Returns the one shared instance and creates it on the first call; the private
        /// constructor keeps other code from making more.
        /// </summary>
        public static FuncCodex24 CreateFC24Instance()
        {
            if (fc24 == null)
            {
                fc24 = new FuncCodex24();
            }
            return fc24;
        }

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            // These three bytes are read only to move the stream forward; the clock is always
            // reported under devAddr 127 below.
            byte[] addr = reader.ReadBytes(3);
            byte la = reader.ReadByte();
            byte ma = reader.ReadByte();
            byte na = reader.ReadByte();
            byte ha = reader.ReadByte();
            byte ga = reader.ReadByte();
            byte fa = reader.ReadByte();
            byte wa = reader.ReadByte();

            StringBuilder sb = new StringBuilder();

            // Bit 7 of the month byte picks the century: set gives "19", clear gives "20". The
            // year byte then adds two more digits.
            if ((ma & 0x80) > 0)
            {
                sb.Append("19");
            }
            else
            {
                sb.Append("20");
            }

            // Each field is two decimal digits, one per nibble, and each high nibble is masked to
            // the width that field can use. For example, la = 0x24 with ma bit 7 clear gives
            // "2024", and ha = 0x13 gives "13".
            sb.Append((la & 0xf0) >> 4);
            sb.Append(la & 0x0f);
            sb.Append("-");
            sb.Append((ma & 0x10) >> 4);
            sb.Append(ma & 0x0f);
            sb.Append("-");
            sb.Append((na & 0x30) >> 4);
            sb.Append(na & 0x0f);
            sb.Append(" ");
            sb.Append((ha & 0x30) >> 4);
            sb.Append(ha & 0x0f);
            sb.Append(":");
            sb.Append((ga & 0x70) >> 4);
            sb.Append(ga & 0x0f);
            sb.Append(":");
            sb.Append((fa & 0x70) >> 4);
            sb.Append(fa & 0x0f);
            sb.Append(" ");

            string weekday = "";
            // Only the low three bits choose the weekday; the value 7 matches no case and appends
            // an empty string.
            switch (wa & 0x07)
            {
                case 0: weekday = "Sun."; break;
                case 1: weekday = "Mon."; break;
                case 2: weekday = "Tues."; break;
                case 3: weekday = "Wed."; break;
                case 4: weekday = "Thurs."; break;
                case 5: weekday = "Fri."; break;
                case 6: weekday = "Sat."; break;
            }
            sb.Append(weekday);

            UInt16 devAddr = 127;

            DateTime dateTime = DateTime.Now;
            // Minutes between local time and the device time, using the decoded hour and minute bytes.
            int timeTemp = (dateTime.Hour - (((ha & 0x30) >> 4) * 10 + (ha & 0x0f))) * 60 + dateTime.Minute - (((ga & 0x70) >> 4) * 10 + (ga & 0x0f));
            bool inRangeTmp;
            // The frame counts as out of range if the year, month or day differs from local time,
            // or if the device is five or more minutes behind. If the device is ahead, timeTemp is
            // negative and the frame still counts as in range. Example: local 10:07 against device
            // 10:02 gives timeTemp 5, which is out of range.
            if (dateTime.Year != ((ma & 0x80) > 0 ? 1900 : 2000) + ((la & 0xf0) >> 4) * 10 + (la & 0x0f) || dateTime.Month != ((ma & 0x10) >> 4) * 10 + (ma & 0x0f) || dateTime.Day != ((na & 0x30) >> 4) * 10 + (na & 0x0f) || timeTemp >= 5)
            {
                inRangeTmp = false;
            }
            else
            {
                inRangeTmp = true;
            }
            // Only a change from false to true is recorded; a later out-of-range frame leaves the
            // flag set.
            if (!this.inRange)
            {
                this.inRange = inRangeTmp;
            }

            // The text looks like "YYYY-MM-DD hh:mm:ss Fri.", with each field written as its two
            // decoded digits.
            iDevs.UpdateCurrentClock(devAddr, sb.ToString());
            return true;
        }
    }
}
