/*
 * Offers a choice of None (key 0) or the numbers 10 to 39 and broadcasts a 62-byte setting frame
 * that carries that number in the low six bits of byte 38. The frame is copied from
 * P7EFrameHelper.broadcastnum, has some bytes relocated, its header fixed and several fields
 * cleared. It is closed with an XOR byte and a two-byte CRC and written to the shared serial port.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace P7ELib
{
    // 发送指令设置清洗
    public class SetCleaningCmd : P7EDeCommand
    {
        // 构造函数
        public SetCleaningCmd(InterfaceLib.IDeCommandCallback deCmdCallback) : base(deCmdCallback) { }

        // protected 方法
        protected override Dictionary<int, string> GetOptions(InterfaceLib.ProtocolMeta protMeta)
        {
            //0x00,10,……,39
            Dictionary<int, string> optValues = new Dictionary<int, string>();
            // Key 0 takes its label from the callback's resource lookup for None. Keys 1 to 9 are
            // not offered.
            optValues.Add(0x00, P7E.DevCmdCallback.FindResource("None"));
            for (int i = 10; i < 40; i++)
            {
                optValues.Add(i, i.ToString());
            }

            return optValues;
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            Byte[] sendBuf = new Byte[62];

            // broadcastnum must be no longer than 62 bytes and must reach index 55.
            for (int i = 0; i < InterfaceLib.P7EFrameHelper.broadcastnum.Length; i++)
            {
                sendBuf[i] = InterfaceLib.P7EFrameHelper.broadcastnum[i];
            }
            sendBuf[34] = InterfaceLib.P7EFrameHelper.broadcastnum[37];
            // Bit 7 of byte 38 is taken from broadcastnum[45]. The selection written below keeps
            // bits 6 and 7, so this bit survives.
            sendBuf[38] = Convert.ToByte(sendBuf[38] & 0x7F | InterfaceLib.P7EFrameHelper.broadcastnum[45] & 0x80);
            sendBuf[54] = InterfaceLib.P7EFrameHelper.broadcastnum[34];
            sendBuf[55] = InterfaceLib.P7EFrameHelper.broadcastnum[35];
            sendBuf[56] = InterfaceLib.P7EFrameHelper.broadcastnum[54];
            sendBuf[57] = InterfaceLib.P7EFrameHelper.broadcastnum[36];
            sendBuf[58] = InterfaceLib.P7EFrameHelper.broadcastnum[55];

            //命令解析  发送指令为5个
            sendBuf[2] = 0xff;					//cmd1为255（广播指令）
            sendBuf[3] = 0x00;					//cmd2设为 0 （设置）不要求应答  
            sendBuf[5] = 54;						 // 长度为固定值54	
            sendBuf[8] = 0x83;                   //CMD 第一个0x80 代表设置  第二个0x03  代表广播 
            sendBuf[9] = 0x18;
            // Bits 6 and 7 are kept and sel fills bits 0 to 5; the largest key, 39 (0x27), fits.
            // For example, sel 25 with only bit 7 set above gives 0x80 | 0x19 = 0x99.
            sendBuf[38] = (Byte)(sendBuf[38] & (0xc0) | sel);
            sendBuf[10] = 0;
            sendBuf[14] = 0;
            sendBuf[15] = 0;
            sendBuf[25] = 0;
            sendBuf[27] = (byte)(sendBuf[27] & 0xC0);
            sendBuf[28] = (byte)(sendBuf[28] & 0x70);
            sendBuf[29] = (byte)(sendBuf[29] & 0x70);
            sendBuf[35] = 0;
            sendBuf[36] = 0;
            sendBuf[37] = 0;
            sendBuf[43] = (byte)(sendBuf[43] & (~0x08));
            sendBuf[45] = (byte)(sendBuf[45] & (~0x80));
            sendBuf[53] = (byte)(sendBuf[53] & (~0x60));

            //帧长度域在CRC最后一位
            Byte[] crc = InterfaceLib.ProtUtil.CRC16(sendBuf, 2, sendBuf.Length - 2 - 2);
            // Both checks cover indices 2 to 59. The CRC is taken before the XOR byte is stored at
            // index 59; crc[1] and crc[0] end the frame.
            sendBuf[sendBuf.Length - 3] = InterfaceLib.ProtUtil.CalXORChecksumMatch(sendBuf, 2, sendBuf.Length - 2 - 2);
            sendBuf[sendBuf.Length - 2] = crc[1];
            sendBuf[sendBuf.Length - 1] = crc[0];
            try
            {
                // A closed port drops the frame and write exceptions are swallowed.
                if (Buses.SerialBus._comPort.IsOpen)
                {
                    Buses.SerialBus._comPort.Write(sendBuf, 0, sendBuf.Length);
                }
            }
            catch
            { }
        }
    }
}
