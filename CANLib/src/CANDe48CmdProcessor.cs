using System;
using System.Collections.Generic;
using System.Linq;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Builds 48 frames, settings that go to a whole group (its master unit), one frame per group
    /// in the list. As in the E5 frames, the byte after the item is the mask of the valid data
    /// bytes that follow it.
    /// </summary>
    public class CANDe48CmdProcessor
    {
        protected static readonly int _can2AddrPos = 4;
        protected static readonly int _itemPos = 6;
        protected static readonly int _flagsPos = 7;
        protected static readonly int _dataPos = 8;

        /// <summary>
        /// Short frame: item, flags and one data byte; the checksum at 9 covers bytes 2 to 8.
        /// </summary>
        private static byte[] _shortFrameData = new byte[] { 0xaa, 0xaa, 0x82, 0x48, 0x00, 0x08, 0x00, 0x01, 0x00, 0x00, 0xff };

        /// <summary>
        /// Long frame: item, flags and four data bytes (low byte first); the checksum at 12 covers
        /// bytes 2 to 11.
        /// </summary>
        private static byte[] _longFrameData = new byte[] { 0xaa, 0xaa, 0x85, 0x48, 0x00, 0x08, 0x00, 0x0f, 0x00, 0x00, 0x00, 0x00, 0x00, 0xff };

        /// <summary>
        /// 封帧: one data byte, marked valid.
        /// </summary>
        public static void CreateShortFrame(List<IDeviceGroupCallback> iDevGroupCallbacks, byte item, int ctrlData)
        {
            CreateShortFrameWithEffectiveFlags(iDevGroupCallbacks, item, ctrlData, 0x01);
        }

        /// <summary>
        /// One data byte with the given valid-data mask.
        /// </summary>
        public static void CreateShortFrameWithEffectiveFlags(List<IDeviceGroupCallback> iDevGroupCallbacks, byte item, int ctrlData, byte effectiveFlags)
        {
            foreach (IDeviceGroupCallback iDevGroupCallback in iDevGroupCallbacks)
            {
                _shortFrameData[_can2AddrPos] = (byte)iDevGroupCallback.Addr;    //can2地址
                _shortFrameData[_itemPos] = item;
                _shortFrameData[_flagsPos] = effectiveFlags;
                _shortFrameData[_dataPos] = (byte)ctrlData;
                _shortFrameData[_dataPos + 1] = ProtUtil.CalXORChecksumMatch(_shortFrameData, 2, 8);
                iDevGroupCallback.OutputCmd(_shortFrameData.ToArray());
            }
        }

        /// <summary>
        /// Four data bytes, all marked valid.
        /// </summary>
        public static void CreateLongFrame(List<IDeviceGroupCallback> iDevGroupCallbacks, byte item, UInt32 ctrlData)
        {
            byte[] data = BitConverter.GetBytes(ctrlData);
            foreach (IDeviceGroupCallback iDevGroupCallback in iDevGroupCallbacks)
            {
                _longFrameData[_can2AddrPos] = (byte)iDevGroupCallback.Addr;    //can2地址
                _longFrameData[_itemPos] = item;
                _longFrameData[_dataPos] = data[0];
                _longFrameData[_dataPos + 1] = data[1];
                _longFrameData[_dataPos + 2] = data[2];
                _longFrameData[_dataPos + 3] = data[3];
                _longFrameData[_dataPos + 4] = ProtUtil.CalXORChecksumMatch(_longFrameData, 2, 11);
                iDevGroupCallback.OutputCmd(_longFrameData.ToArray());
            }
        }
    }
}
