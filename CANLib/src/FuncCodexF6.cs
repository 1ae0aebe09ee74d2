/*
 * Reads four single bytes into fields and returns true: two destination IP bytes, a data type and
 * a data start position. Nothing else is read from the frame and no device is updated.
 */
using System.IO;

using InterfaceLib;

namespace CANLib
{
    class FuncCodexF6 : FuncCodeXBase
    {
        byte _desCAN2Ip;

        byte _desCAN1Ip;

        byte _dataType;

        byte _dataBeginPos;

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _desCAN2Ip = reader.ReadByte();
            _desCAN1Ip = reader.ReadByte();
            _dataType = reader.ReadByte();
            _dataBeginPos = reader.ReadByte();
            return true;
        }
    }
}
