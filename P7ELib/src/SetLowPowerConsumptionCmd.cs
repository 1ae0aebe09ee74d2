/*
 * Sends a setting frame that carries the chosen value in bit 7 of byte 43. The frame starts as a
 * copy of P7EFrameHelper.broadcastnum, takes relocated fields and fixed header bytes, gets the
 * choice written and other fields cleared, and then gets an XOR byte and a CRC before it is
 * written to the serial port. The option list comes from the protocol metadata entry for
 * _dataIndex.
 */
using System.Collections.Generic;
namespace P7ELib {
    public class SetLowPowerConsumptionCmd : P7EDeCommand {
        protected readonly ushort _dataIndex = 8727;     //低功耗模式
        public SetLowPowerConsumptionCmd(InterfaceLib.IDeCommandCallback deCmdCallback)
            : base(deCmdCallback) {
        }

        protected override Dictionary<int, string> GetOptions(InterfaceLib.ProtocolMeta protMeta) {
            Dictionary<int, string> options = new Dictionary<int, string>();
            //从协议文件对应的参数项获取下拉框选项内容
            var q = protMeta.GetParamItemMeta(_dataIndex);
            // 8727 & 0xF is 7, so entry 7 is read; the byte cast does not change that value.
            foreach (var item in q.CompDispContents[(byte)(_dataIndex & 0xF)].Item2)
                options.Add(item.Key, item.Value);
            return options;
        }
        protected override void OnSettingHandlerInternal(int sel) {
            byte[] bytes = new byte[62];
            // 设置数据域
            for (int i = 0; i < InterfaceLib.P7EFrameHelper.broadcastnum.Length; i++)
                bytes[i] = InterfaceLib.P7EFrameHelper.broadcastnum[i];
            bytes[34] = InterfaceLib.P7EFrameHelper.broadcastnum[37];
            bytes[38] = (byte)((bytes[38] & 0x7F) | (InterfaceLib.P7EFrameHelper.broadcastnum[45] & 0x80));
            bytes[54] = InterfaceLib.P7EFrameHelper.broadcastnum[34];
            bytes[55] = InterfaceLib.P7EFrameHelper.broadcastnum[35];
            bytes[56] = InterfaceLib.P7EFrameHelper.broadcastnum[54];
            bytes[57] = InterfaceLib.P7EFrameHelper.broadcastnum[36];
            bytes[58] = InterfaceLib.P7EFrameHelper.broadcastnum[55];

            bytes[2] = 0xFF;
            bytes[3] = 0x00;
            bytes[5] = 0x36;
            bytes[8] = 0x83;
            bytes[9] = 0x18;
            // sel 1 sets 0x80 and sel 0 clears the bit; the later 0xF7 mask on byte 43 touches
            // only bit 3 and leaves this bit alone.
            bytes[43] = (byte)((bytes[43] & 0x7F) |(sel << 7));
            
            bytes[10] = 0;
            bytes[14] = 0;
            bytes[15] = 0;
            bytes[25] = 0;
            bytes[27] = (byte)(bytes[27] & 0xC0);
            bytes[28] = (byte)(bytes[28] & 0x70);
            bytes[29] = (byte)(bytes[29] & 0x70);

            bytes[35] = 0;
            bytes[36] = 0;
            bytes[37] = 0;

            bytes[43] = (byte)(bytes[43] & 0xF7);
            bytes[45] = (byte)(bytes[45] & 0x7F);

            bytes[53] = (byte)(bytes[53] & 0x9F);

            // The CRC is taken before the XOR byte is stored at index 59, so reordering these
            // lines would change the CRC if its range covers that byte.
            byte[] crc = InterfaceLib.ProtUtil.CRC16(bytes, 2, bytes.Length - 4);
            bytes[bytes.Length - 3] = InterfaceLib.ProtUtil.CalXORChecksumMatch(bytes, 2, bytes.Length - 4);
            bytes[bytes.Length - 2] = crc[1];
            bytes[bytes.Length - 1] = crc[0];

            try {
                if (Buses.SerialBus._comPort.IsOpen)
                {
                    Buses.SerialBus._comPort.Write(bytes, 0, bytes.Length);
                }
            }
            catch
            {

            }

        }
    }
}
