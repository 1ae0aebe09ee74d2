/*
 * Reads a two-byte destination group address, a data type and a data start position into fields
 * and returns true; dataCount is ignored and no device changes.
 */
using System.IO;

using InterfaceLib;

namespace CANLib
{
    class FuncCodexE6 : FuncCodeXBase
    {
        byte[] _desGroupAddr;

        byte _dataType;

        byte _dataBeginPos;

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _desGroupAddr = reader.ReadBytes(2);
            _dataType = reader.ReadByte();
            _dataBeginPos = reader.ReadByte();
            return true;
        }
    }
}
