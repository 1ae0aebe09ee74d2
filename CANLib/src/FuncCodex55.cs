/*
 * Reads one byte and then six bytes, seven in all, into private fields; dataCount and the device
 * arguments are ignored, and the result is always true.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Master 2 BckCtl MAC地址设置(从逐一模块读取MAC地址)
    /// </summary>
    class FuncCodex55:FuncCodeXBase
    {
        //主机MAC地址
        private byte _sourceIP;//源IP地址
        private byte[] _sourceMAC;//源MAC地址

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _sourceIP = reader.ReadByte();
            _sourceMAC = reader.ReadBytes(6);

            return true;
        }
    }
}
