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

        /// <summary>
        /// This signature does not override ReadInternal, so Read uses the base and consumes
        /// nothing.
        /// </summary>
        public virtual bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs)
        {
            _sourceIp = reader.ReadByte();
            _sourceMAC = reader.ReadBytes(2);

            return true;
        }
    }
}
