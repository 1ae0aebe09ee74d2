/*
 * Reads a three-byte block, a four-byte block and then one byte, eight bytes in total, into
 * private fields; here the single byte comes last.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    class FuncCodex67:FuncCodeXBase
    {
        //源Mac地址低3字节
        private byte[] _sourceMAC1;
        //源Mac地址高4字节
        private byte[] _sourceMAC2;
        //设备类型
        private byte _devCat;

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _sourceMAC1 = reader.ReadBytes(3);
            _sourceMAC2 = reader.ReadBytes(4);
            _devCat = reader.ReadByte();
            return true;
        }
    }
}
