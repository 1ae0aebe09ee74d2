/*
 * Reads one byte followed by two bytes into private fields, consuming three bytes whatever
 * dataCount says, and always reports success.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 协议变化
    /// </summary>
    class FuncCodex66:FuncCodeXBase
    {
        private byte _sourceIp;
        private byte[] _sourceMAC;

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _sourceIp = reader.ReadByte();
            _sourceMAC = reader.ReadBytes(2);

            return true;
        }
    }
}
