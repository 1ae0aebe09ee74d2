/*
 * Builds an F0 frame without a payload byte. The device group's address, the given CAN1 address,
 * the data type and the begin position go into slots 4 to 7 of a static template. The checksum is
 * then recomputed into slot 8, and a copy of the buffer is output through the device group.
 */
using System.Linq;
using InterfaceLib;

namespace CANLib
{
    public class CANDeF0CmdProcessor
    {
        protected static readonly int _can2AddrPos = 4;
        protected static readonly int _can1AddrPos = 5;
        protected static readonly int _dtPos = 6;
        protected static readonly int _dataBeginPos = 7;
        protected static readonly int _checksumPos = 8;

        private static byte[] _bytesData = new byte[] {0xaa,0xaa,0x81,0xf0,0x00,0x00,0x14,0x00,0x00,0xff  };
        /// <summary>
        /// 封帧
        /// </summary>
        public static void CreateByteFrame(IDeviceGroupCallback iDevGroupCallback, byte can1Addr, byte dt, byte beginPos)
        {
            _bytesData[_can2AddrPos] =(byte)iDevGroupCallback.Addr;    //can2地址
            _bytesData[_can1AddrPos] = can1Addr;
            _bytesData[_dtPos] = dt;
            _bytesData[_dataBeginPos] = beginPos;
            _bytesData[_checksumPos] = ProtUtil.CalXORChecksumMatch(_bytesData, 2, 7);
            iDevGroupCallback.OutputCmd(_bytesData.ToArray());
        }
    }
}
