/*
 * Builds F6 frames that carry one control byte in a shared static template and sends a copy. One
 * overload takes the CAN2 address from the device group and outputs through that group. The other
 * takes both addresses explicitly and routes the frame, together with them, through
 * IDeCommandCallback.SendCmd. Both overloads fill slots 4 to 8 and then write the checksum into
 * slot 9.
 */
using System.Linq;
using InterfaceLib;
namespace CANLib
{
    public class CANDeF6CmdProcessor
    {

        #region "封帧"
        /// <summary>
        /// 封帧
        /// </summary>
        public static void CreateByteFrame(IDeviceGroupCallback iDevGroupCallback, byte can1Addr, byte dt, byte ctrlData, byte beginPos)
        {
            _bytesData[_can2AddrPos] = (byte)iDevGroupCallback.Addr;    //can2地址
            _bytesData[_can1AddrPos] = can1Addr;
            _bytesData[_dtPos] = dt;
            _bytesData[_dataBeginPos] = beginPos;
            _bytesData[_ctrlDataPos] = ctrlData;
            _bytesData[_checksumPos] = ProtUtil.CalXORChecksumMatch(_bytesData, 2, 8);
            iDevGroupCallback.OutputCmd(_bytesData.ToArray());
        }
        /// <summary>
        /// For callers without a device group object: the CAN2 address comes from the can2Addr
        /// argument instead of a group's Addr.
        /// </summary>
        public static void CreateByteFrame(IDeCommandCallback iDeCommandCallback, byte can2Addr, byte can1Addr, byte dt, byte ctrlData, byte beginPos)
        {
            _bytesData[_can2AddrPos] = can2Addr;    //can2地址
            _bytesData[_can1AddrPos] = can1Addr;
            _bytesData[_dtPos] = dt;
            _bytesData[_dataBeginPos] = beginPos;
            _bytesData[_ctrlDataPos] = ctrlData;
            _bytesData[_checksumPos] = ProtUtil.CalXORChecksumMatch(_bytesData, 2, 8);
            iDeCommandCallback.SendCmd(can2Addr, can1Addr, _bytesData.ToArray());
        }
        #endregion

        #region
        protected static readonly int _can2AddrPos = 4;
        protected static readonly int _can1AddrPos = 5;
        protected static readonly int _dtPos = 6;
        protected static readonly int _dataBeginPos = 7;
        protected static readonly int _ctrlDataPos = 8;
        protected static readonly int _checksumPos = 9;
        private static byte[] _bytesData = new byte[] { 0xaa, 0xaa, 0x82, 0xf6, 0x00, 0x00, 0x72, 0xb4, 0x02,0x00, 0xff };
        #endregion
    }
}
