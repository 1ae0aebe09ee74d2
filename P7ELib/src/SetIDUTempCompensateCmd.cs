/*
 * Sends a setting frame in which all of byte 26 carries the chosen value. The frame is filled from
 * P7EFrameHelper.broadcastnum, byte 26 is replaced by sel, a fixed set of fields is cleared, XOR
 * and CRC checksums are appended, and the bytes are written to the serial port if it is open.
 * GetOptions offers the plain values 0 to 15.
 */
using System.Collections.Generic;
namespace P7ELib {
    public class SetIDUTempCompensateCmd : P7EDeCommand {
        public SetIDUTempCompensateCmd(InterfaceLib.IDeCommandCallback deCmdCallback)
            : base(deCmdCallback) {
        }

        protected override Dictionary<int, string> GetOptions(InterfaceLib.ProtocolMeta protMeta) {
            Dictionary<int, string> options = new Dictionary<int, string>();
            
            // Options are built here, not read from protocol metadata: keys 0 to 15, each labelled
            // with its own number, so every offered value fits in byte 26.
            for (int i = 0; i < 16; i++) {
                    options.Add(i, i.ToString());
            }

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
            // The whole byte is replaced rather than a bit field; bytes 25 and 27 are cleared or
            // masked below, but byte 26 keeps sel.
            bytes[26] = (byte)sel;
                        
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

            byte[] crc = InterfaceLib.ProtUtil.CRC16(bytes, 2, bytes.Length - 4);
            bytes[bytes.Length - 3] = InterfaceLib.ProtUtil.CalXORChecksumMatch(bytes, 2, bytes.Length - 4);
            bytes[bytes.Length - 2] = crc[1];
            bytes[bytes.Length - 1] = crc[0];

            // Any exception from the write is caught and dropped, so this method does not report a
            // failed send.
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
