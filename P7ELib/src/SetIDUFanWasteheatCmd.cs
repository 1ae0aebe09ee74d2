/*
 * Sends one setting command: a 62-byte frame is filled from P7EFrameHelper.broadcastnum, one bit
 * in byte 43 is set from the user's choice, several fields are cleared, checksums are appended and
 * the frame is written to the static serial port on Buses.SerialBus. GetOptions supplies the
 * choices that arrive here as sel.
 */
using System.Collections.Generic;
namespace P7ELib {
    public class SetIDUFanWasteheatCmd : P7EDeCommand {
        /// <summary>
        /// 8725 is 0x2215; its low nibble, 5, picks the display entry in GetOptions and is also the
        /// bit this command writes in byte 43.
        /// </summary>
        protected readonly ushort _dataIndex = 8725;
        public SetIDUFanWasteheatCmd(InterfaceLib.IDeCommandCallback deCmdCallback)
            : base(deCmdCallback) {
        }

        protected override Dictionary<int, string> GetOptions(InterfaceLib.ProtocolMeta protMeta) {
            Dictionary<int, string> options = new Dictionary<int, string>();
            //从协议文件对应的参数项获取下拉框选项内容
            var meta = protMeta.GetParamItemMeta(_dataIndex);
            foreach (var item in meta.CompDispContents[_dataIndex & 0xF].Item2)
                options.Add(item.Key, item.Value);
            return options;
        }
        protected override void OnSettingHandlerInternal(int sel) {
            byte[] bytes = new byte[62];
            // 设置数据域
            for (int i = 0; i < InterfaceLib.P7EFrameHelper.broadcastnum.Length; i++)
                bytes[i] = InterfaceLib.P7EFrameHelper.broadcastnum[i];
            // These values are read from broadcastnum, not from bytes, so bytes[54] still gets
            // broadcast byte 34 even though bytes[34] was just replaced.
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
            // Only bit 5 is cleared before sel is shifted in, so sel must be 0 or 1; sel 1 turns a
            // copied 0x00 into 0x20.
            bytes[43] = (byte)((bytes[43] & 0xDF) | (sel << 5));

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

            // Both checksum calls get offset 2 and length argument 58; the XOR byte goes to index
            // 59 and the CRC to 60 and 61, with crc[1] stored first.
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
