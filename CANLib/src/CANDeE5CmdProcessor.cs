/*
 * Builds fixed-layout E5 command frames and hands them to a device group for output. Each public
 * method overwrites the address, data-type, begin-position and payload slots of a static template
 * buffer, recomputes the checksum slot last, and outputs a copy. All callers share the templates.
 * CreateByteFrame and CreateBoolFrame use the single-byte template; the word and IP builders each
 * use their own.
 */
using System;
using System.Linq;
using System.Text;
using InterfaceLib;

namespace CANLib
{
    public class CANDeE5CmdProcessor
    {
        #region
        /// <summary>
        /// Slot indexes into the templates. Positions 0 to 3, and any slot not written by a method,
        /// keep their template bytes on every call.
        /// </summary>
        protected static readonly int _can2AddrPos = 4;
        protected static readonly int _can1AddrPos = 5;
        protected static readonly int _dtPos = 6;
        protected static readonly int _dataBeginPos = 7;
        protected static readonly int _ctrlDataPos = 9;
        protected static readonly int _checksumPos = 10;
        /// <summary>
        /// Twelve bytes. Slots 4 to 7 and 9 are filled per call, the checksum goes to slot 10, and
        /// slots 8 and 11 stay as given.
        /// </summary>
        private static byte[] _singleBytesData = new byte[] { 0xaa, 0xaa, 0x83, 0xe5, 0x00, 0x08, 0x71, CANFrameHelper.DebugKeysPos, 0x01, 0x00, 0x00, 0xff };


        /// <summary>
        /// Checksum slot for the two-byte template, placed after the second payload byte at slot
        /// 10.
        /// </summary>
        protected static readonly int _twoBytesChecksumPos = 11;
        private static byte[] _twoBytesData = new byte[] { 0xaa, 0xaa, 0x84, 0xe5, 0x00, 0x08, 0x72, CANFrameHelper.DebugKeysPos, 0x03, 0x00, 0x00, 0x00, 0xff };

        /// <summary>
        /// Checksum slot for the IP template, placed after the four payload bytes in slots 9 to 12.
        /// </summary>
        protected static readonly int _ipChecksumPos = 13;
        private static byte[] _ipFrameData = new byte[] { 0xaa, 0xaa, 0x86, 0xe5, 0x00, 0x08, 0x71, CANFrameHelper.DebugKeysPos, 15,0,0,0,0,0,0xff };
        #endregion

        #region "封帧"

        #region 高优先级
        /// <summary>
        /// 封帧
        /// </summary>
        public static void CreateByteFrame(IDeviceGroupCallback iDevGroupCallback, byte can1Addr, byte dt, byte ctrlData, byte beginPos)
        {
            _singleBytesData[_can2AddrPos] = (byte)iDevGroupCallback.Addr;    //can2地址
            _singleBytesData[_can1AddrPos] = can1Addr;
            _singleBytesData[_dtPos] = dt;
            _singleBytesData[_dataBeginPos] = beginPos;
            _singleBytesData[_ctrlDataPos] = ctrlData;
            // Computed only after every other slot is written, because it is derived from the
            // buffer's current contents.
            _singleBytesData[_checksumPos] =  ProtUtil.CalXORChecksumMatch(_singleBytesData, 2, 9);
            // ToArray hands out a new array, so a later call that rewrites the shared template
            // does not alter frames already passed on.
            iDevGroupCallback.OutputCmd(_singleBytesData.ToArray());
        }
        public static void CreateWordFrame(IDeviceGroupCallback iDevGroupCallback, byte can1Addr, byte dt, UInt16 ctrlData, byte beginPos = 0x00)
        {
            // BitConverter uses the machine's byte order. On a little-endian machine 0x1234 gives
            // {0x34, 0x12}, so slot 9 gets 0x34 and slot 10 gets 0x12.
            byte[] UshortArray = BitConverter.GetBytes(ctrlData);
            _twoBytesData[_can2AddrPos] = (byte)iDevGroupCallback.Addr;
            _twoBytesData[_can1AddrPos] = can1Addr;
            _twoBytesData[_dtPos] = dt;
            _twoBytesData[_dataBeginPos] = beginPos;
            _twoBytesData[_ctrlDataPos] = UshortArray[0];
            _twoBytesData[_ctrlDataPos+1] = UshortArray[1];
            _twoBytesData[_twoBytesChecksumPos] = ProtUtil.CalXORChecksumMatch(_twoBytesData, 2, 10);
            iDevGroupCallback.OutputCmd(_twoBytesData.ToArray());
        }
        
        public static void CreateBoolFrame(IDeviceGroupCallback iDevGroupCallback, byte can1Addr, byte dt, bool ctrlData, byte beginPos)
        {
            _singleBytesData[_can2AddrPos] = (byte)iDevGroupCallback.Addr;    //can2地址
            _singleBytesData[_can1AddrPos] = can1Addr;
            _singleBytesData[_dtPos] = dt;
            _singleBytesData[_dataBeginPos] = beginPos;
            // Convert.ToByte maps true to 1 and false to 0.
            _singleBytesData[_ctrlDataPos] = Convert.ToByte(ctrlData);
            _singleBytesData[_checksumPos] = ProtUtil.CalXORChecksumMatch(_singleBytesData, 2, 9);
            iDevGroupCallback.OutputCmd(_singleBytesData.ToArray());
        }

        /// <summary>
        /// ctrlDatas needs at least four bytes. A shorter array throws IndexOutOfRangeException
        /// before anything is output, and bytes past the fourth are ignored.
        /// </summary>
        public static void CreateIpFrame(IDeviceGroupCallback iDevGroupCallback, byte can1Addr, byte dt, byte[] ctrlDatas, byte beginPos)
        {
            _ipFrameData[_can2AddrPos] = (byte)iDevGroupCallback.Addr;    //can2地址
            _ipFrameData[_can1AddrPos] = can1Addr;
            _ipFrameData[_dtPos] = dt;
            _ipFrameData[_dataBeginPos] = beginPos;
            _ipFrameData[_ctrlDataPos] = ctrlDatas[0];
            _ipFrameData[_ctrlDataPos+1] = ctrlDatas[1];
            _ipFrameData[_ctrlDataPos+2] = ctrlDatas[2];
            _ipFrameData[_ctrlDataPos + 3] = ctrlDatas[3];
            _ipFrameData[_ipChecksumPos] = ProtUtil.CalXORChecksumMatch(_ipFrameData, 2, 12);
            iDevGroupCallback.OutputCmd(_ipFrameData.ToArray());
        }
        #endregion


        #endregion
    }
}
