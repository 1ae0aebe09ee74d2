/*
 * Reads two destination IP bytes and a data type, then dataCount / 3 records of three bytes each:
 * address, valid flag and data. It appends the records to a list owned by the instance, so records
 * from earlier calls stay in it. No device is updated.
 */
using System.Collections.Generic;
using System.IO;

using InterfaceLib;

namespace CANLib
{
    class FuncCodexE5 : FuncCodeXBase
    {
        byte _desCAN2Ip;

        byte _desCAN1Ip;

        byte _dataType;

        List<ValidControlInfo> _validControlInfo = new List<ValidControlInfo>();

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _desCAN2Ip = reader.ReadByte();
            _desCAN1Ip = reader.ReadByte();
            _dataType = reader.ReadByte();

            // Integer division drops any remainder. A dataCount of 10 reads three records, nine
            // bytes, and leaves one byte unread.
            for (int i = 0; i < dataCount / 3; ++i)
            {
                _validControlInfo.Add(new ValidControlInfo
                {
                    Addr = reader.ReadByte(),
                    IsValid = reader.ReadByte(),
                    Data = reader.ReadByte(),
                });
            }

            return true;
        }

        private struct ValidControlInfo
        {
            public byte Addr { get; set; }

            public byte IsValid { get; set; }

            public byte Data { get; set; }
        }
    }
}
