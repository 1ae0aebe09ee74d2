/*
 * Reads three single bytes and then a four-byte block, seven bytes in total, into private fields
 * in that order; dataCount is ignored and the method always returns true.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Master 2 BckCtl MAC地址设置(从逐一模块读取MAC地址)
    /// </summary>
    class FuncCodex56:FuncCodeXBase
    {
        private byte _sourceCAN2Ip;//源CAN2IP
        private byte _sourceCAN1Ip;//源CAN1IP
        private byte _dataType;//数据类型
        private byte[] _sourceMAC;//源MAC地址

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _sourceCAN2Ip = reader.ReadByte();
            _sourceCAN1Ip = reader.ReadByte();
            _dataType = reader.ReadByte();
            _sourceMAC = reader.ReadBytes(4);

            return true;
        }
    }
}
