/*
 * Sends an on/off setting held in bit 3 of byte 39 of a 62-byte frame. The frame is rebuilt on
 * each call from P7EFrameHelper.broadcastnum, then the choice and a common set of cleared fields
 * are applied, XOR and CRC checksums are added, and the result is written to the serial port.
 * GetOptions returns the two labels for 0 and 1 from the protocol metadata.
 */
using System.Collections.Generic;
namespace P7ELib {
    public class SetMemoryOnoffCmd : P7EDeCommand {
        /// <summary>
        /// 7699 is 0x1E13; its low nibble, 3, selects the label pair and matches the bit written in
        /// byte 39.
        /// </summary>
        protected readonly ushort _dataIndex = 7699;     //睡眠曲线记忆
        public SetMemoryOnoffCmd(InterfaceLib.IDeCommandCallback deCmdCallback)
            : base(deCmdCallback) {
        }

        protected override Dictionary<int, string> GetOptions(InterfaceLib.ProtocolMeta protMeta) {
            Dictionary<int, string> options = new Dictionary<int, string>();
            //从协议文件对应的参数项获取下拉框选项内容
            var obj = protMeta.GetParamItemMeta(_dataIndex);
            // Only keys 0 and 1 are offered, matching the single bit that sel is shifted into.
            options.Add(0, obj.BoolDispContents[_dataIndex & 0xF][0]);
            options.Add(1, obj.BoolDispContents[_dataIndex & 0xF][1]);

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
            // Mask 0xF7 clears bit 3 before sel is placed there; sel 1 turns 0x00 into 0x08, and
            // sel 0 leaves the bit cleared.
            bytes[39] = (byte)((bytes[39] & 0xF7) | (sel << 3));
            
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

            // This 0xF7 mask applies to byte 43, not byte 39, so the bit set above is unaffected.
            bytes[43] = (byte)(bytes[43] & 0xF7);
            bytes[45] = (byte)(bytes[45] & 0x7F);

            bytes[53] = (byte)(bytes[53] & 0x9F);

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
