/*
 * Reads three header bytes and then a list of address and priority byte pairs whose count is
 * derived from dataCount. Pairs are appended to a list held by the instance, so calling Read again
 * on the same object adds to the earlier entries.
 */
using System.Collections.Generic;
using System.IO;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 逐一查询优先级及参数变化
    /// </summary>
    class FuncCodexA6:FuncCodeXBase
    {
        //目标CAN2 IP 
        private byte _desCAN2Ip;
        //目标CAN1 IP
        private byte _desCAN1Ip;
        //数据类型
        private byte _dataType;
        private struct AddrPrority{
            public byte Addr { get; set; }
            public byte Priority { get; set; }
        }
        private List<AddrPrority> _addrPriority=new List<AddrPrority>();

        protected override bool ReadInternal(BinaryReader reader, int dataCount, IDevices iDevs, IDevDataUpdated iDevDataUpdated)
        {
            _desCAN2Ip = reader.ReadByte();
            _desCAN1Ip = reader.ReadByte();
            _dataType = reader.ReadByte();
            // Integer division drops an odd byte: dataCount 7 gives three pairs, six bytes after
            // the header. Within each pair the initializer reads Addr before Priority, matching
            // stream order.
            for (int index = 0; index < dataCount/2; index++)
			{
                _addrPriority.Add(new AddrPrority { Addr = reader.ReadByte(), Priority = reader.ReadByte() });			 
			}
            return true;
        }
    }
}
