/*
 * Reads one byte and then two bytes into private fields, consuming three bytes regardless of
 * dataCount, and reports success.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    class FuncCodex48:FuncCodeXBase
    {
        private byte _sourceIP;
        private byte[] _sourcMac;//主机Mac地址

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _sourceIP = reader.ReadByte();
            _sourcMac = reader.ReadBytes(2);

            return true;
        }
    }
}
