/*
 * Sends an on/off setting held in bit 5 of byte 41. It copies P7EFrameHelper.broadcastnum into a
 * new 62-byte array and applies relocated fields, header constants, the choice, and a set of
 * cleared or masked fields. It then appends checksums and writes the frame to the serial port.
 * Both option labels come from the metadata entry for _dataIndex.
 */
using System.Collections.Generic;
namespace P7ELib {
    public class SetShieldLackFluorideCmd : P7EDeCommand {
        /// <summary>
        /// 8213 is 0x2015; its low nibble, 5, indexes the label pair and equals the bit used in
        /// byte 41.
        /// </summary>
        protected readonly ushort _dataIndex = 8213;     //屏蔽缺氟过热保护
        public SetShieldLackFluorideCmd(InterfaceLib.IDeCommandCallback deCmdCallback)
            : base(deCmdCallback) {
        }

        protected override Dictionary<int, string> GetOptions(InterfaceLib.ProtocolMeta protMeta) {
            Dictionary<int, string> options = new Dictionary<int, string>();
            //从协议文件对应的参数项获取下拉框选项内容
            var obj = protMeta.GetParamItemMeta(_dataIndex);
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
            // Keeps the low 7 bits copied from broadcast byte 38 and takes bit 7 from broadcast
            // byte 45.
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
            bytes[41] = (byte)((bytes[41] & 0xDF) | (sel << 5));
            bytes[10] = 0;
            bytes[14] = 0;
            bytes[15] = 0;
            bytes[25] = 0;
            // These masks keep only bits 6 and 7 of byte 27 and bits 4 to 6 of bytes 28 and 29.
            bytes[27] = (byte)(bytes[27] & 0xC0);
            bytes[28] = (byte)(bytes[28] & 0x70);
            bytes[29] = (byte)(bytes[29] & 0x70);

            bytes[35] = 0;
            bytes[36] = 0;
            bytes[37] = 0;

            bytes[43] = (byte)(bytes[43] & 0xF7);
            bytes[45] = (byte)(bytes[45] & 0x7F);
            // Clears bits 5 and 6 of byte 53; byte 41, which holds the choice, is not touched by
            // any mask here.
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
