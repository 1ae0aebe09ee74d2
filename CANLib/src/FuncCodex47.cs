/*
 * Parses a payload of one byte followed by six bytes into private fields, seven in all; dataCount
 * and both device arguments are ignored.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// BckCtl 2 Master MAC地址上传(最后一个模块)
    /// </summary>
    class FuncCodex47:FuncCodeXBase
    {
        //源IP
        private byte _desIP;
        //源MAC
        private byte[] _desMac;

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _desIP = reader.ReadByte();
            _desMac = reader.ReadBytes(6);

            return true;
        }
    }
}
