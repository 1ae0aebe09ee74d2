/*
 * Splits a fixed ten-byte payload into private fields: one byte, two bytes, one byte, four bytes,
 * then a 16-bit unsigned value; dataCount is not consulted.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    class FuncCodex57:FuncCodeXBase
    {
        //源IP
        private byte _sourceIp;
        //主机MAC地址 第1、2字节
        private byte[] _sourceMACPart1;
        //主机MAC地址 第3字节。设备类型
        private byte _devType;
        //主机MAC地址 第4、5、6、7字节
        private byte[] _sourceMACPart2;
        //单板工程号
        private ushort _projectNO;

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _sourceIp = reader.ReadByte();
            _sourceMACPart1 = reader.ReadBytes(2);
            _devType = reader.ReadByte();
            _sourceMACPart2 = reader.ReadBytes(4);
            // BinaryReader reads this value little-endian, so bytes 0x34 then 0x12 give 0x1234.
            _projectNO = reader.ReadUInt16();

            return true;
        }
    }
}
