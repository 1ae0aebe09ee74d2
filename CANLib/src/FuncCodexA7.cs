/*
 * Reads three header bytes followed by a list of three-byte entries (address, priority, data),
 * with the entry count taken from dataCount. Entries are appended to an instance list that nothing
 * here clears, so repeated Read calls on one object accumulate.
 */
using System.Collections.Generic;
using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 批量查询优先级及参数变化
    /// </summary>
    class FuncCodexA7:FuncCodeXBase
    {
        //目标CAN2 IP
        private byte _desCAN2Ip;
        //目标CAN1 IP
        private byte _desCAN1Ip;
        //数据类型
        private byte _dataType;
        private struct PRIControlInfo{
            public byte Addr { get; set; }
            public byte Priority { get; set; }
            public byte Data { get; set; }
        }
        private List<PRIControlInfo> _contInfo = new List<PRIControlInfo>();

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _desCAN2Ip = reader.ReadByte();
            _desCAN1Ip = reader.ReadByte();
            _dataType = reader.ReadByte();
            // dataCount / 3 truncates: dataCount 8 gives two entries and leaves two bytes unread.
            // Object initializers run in written order, so each entry takes Addr, Priority and
            // Data from consecutive bytes.
            for (int index = 0; index < dataCount/3; index++)
			{
                _contInfo.Add(new PRIControlInfo { Addr = reader.ReadByte(),Priority = reader.ReadByte(), Data= reader.ReadByte() });			 
			}

            return true;
        }
    }
}
