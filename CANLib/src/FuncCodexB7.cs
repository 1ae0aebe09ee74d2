/*
 * Reads four single-byte header fields into instance fields and returns true: two source IP bytes,
 * a data type and a data start position. It ignores dataCount, reads no payload and updates no
 * device.
 */
using System.IO;

using InterfaceLib;

namespace CANLib
{
    class FuncCodexB7 : FuncCodeXBase
    {
        byte _sourceCAN2Ip;

        byte _sourceCAN1Ip;

        byte _dataType;

        byte _dataBeginPos;

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _sourceCAN2Ip = reader.ReadByte();
            _sourceCAN1Ip = reader.ReadByte();
            _dataType = reader.ReadByte();
            _dataBeginPos = reader.ReadByte();
            return true;
        }
    }
}
