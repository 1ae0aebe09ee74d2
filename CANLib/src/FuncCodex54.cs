/*
 * Reads five single bytes and then a block whose length comes from dataCount, storing them in
 * private fields; the device arguments are not used.
 */
using System.IO;
using InterfaceLib;

namespace CANLib
{
    class FuncCodex54:FuncCodeXBase
    {
        private byte _destCAN2Ip;//目标CAN2 IP
        private byte _dataType;//数据类型
        private byte _errFuncCode;//错误功能码
        private byte _errCat;//错误类别
        private byte[] _errCont;//错误内容，

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _destCAN2Ip = reader.ReadByte();
            _destCAN2Ip = reader.ReadByte();
            _dataType = reader.ReadByte();
            _errFuncCode = reader.ReadByte();
            _errCat = reader.ReadByte();
            // The block is dataCount - 2 bytes, so dataCount 10 consumes 5 + 8 = 13 bytes. A
            // dataCount below 2 gives a negative count, which ReadBytes rejects with
            // ArgumentOutOfRangeException.
            _errCont = reader.ReadBytes(dataCount-2);

            return true;
        }
    }
}
