/*
 * Offers the two labels of a boolean protocol parameter and broadcasts a 62-byte setting frame
 * that carries the choice in bit 3 of byte 41. The frame is copied from
 * P7EFrameHelper.broadcastnum, has some bytes relocated, its header fixed and several fields
 * cleared. It is closed with an XOR byte and a two-byte CRC and written to the shared serial port.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;
using Buses;

namespace P7ELib
{
    // 读取地址设置属性，发送指令设置地址
    public class SetAddressCmd : P7EDeCommand
    {
        //数据参数索引  index:8211
        protected readonly UInt16 _dataIndex = 0x2013;

        // 构造函数
        public SetAddressCmd(IDeCommandCallback deCmdCallback) : base(deCmdCallback) { }

        // protected 方法
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {

            // 选项
            Dictionary<int, string> optValues = new Dictionary<int, string>();

            // 用枚举集ID来读取枚举集
            ParamItemMeta paramItemMeta = protMeta.GetParamItemMeta(_dataIndex);
            // The low nibble of the index picks the entry: 0x2013 & 0xf = 3. Keys 0 and 1 match
            // the bit value written later.
            optValues.Add(0, paramItemMeta.BoolDispContents[_dataIndex & 0xf][0]);
            optValues.Add(1, paramItemMeta.BoolDispContents[_dataIndex & 0xf][1]);
            return optValues;
        }
        protected override void OnSettingHandlerInternal(int sel)
        {

            Byte[] sendBuf = new Byte[62];

            // broadcastnum must be no longer than 62 bytes and must reach index 55, because the
            // lines below read it there.
            for (int i = 0; i < P7EFrameHelper.broadcastnum.Length; i++)
            {
                sendBuf[i] = P7EFrameHelper.broadcastnum[i];
            }
            // Relocations read broadcastnum, not sendBuf, so the later clearing of bytes 35 to 37
            // and of bit 7 of byte 45 does not affect them.
            sendBuf[34] = P7EFrameHelper.broadcastnum[37];
            sendBuf[38] = Convert.ToByte(sendBuf[38] & 0x7F | P7EFrameHelper.broadcastnum[45] & 0x80);
            sendBuf[54] = P7EFrameHelper.broadcastnum[34];
            sendBuf[55] = P7EFrameHelper.broadcastnum[35];
            sendBuf[56] = P7EFrameHelper.broadcastnum[54];
            sendBuf[57] = P7EFrameHelper.broadcastnum[36];
            sendBuf[58] = P7EFrameHelper.broadcastnum[55];

            //命令解析  发送指令为5个
            sendBuf[2] = 0xff;					//cmd1为255（广播指令）
            sendBuf[3] = 0x00;					//cmd2设为 0 （设置）不要求应答  
            sendBuf[5] = 54;						 // 长度为固定值54	
            sendBuf[8] = 0x83;                   //CMD 第一个0x80 代表设置  第二个0x03  代表广播 
            sendBuf[9] = 0x18;
            // Sel 1 puts 0x08 into bit 3 and sel 0 clears it; the other bits of byte 41 are kept.
            sendBuf[41] = (Byte)((sendBuf[41] & (~0x08)) | (sel << 3));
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
            Byte[] crc = ProtUtil.CRC16(sendBuf, 2, sendBuf.Length - 2 - 2);
            // Both checks cover indices 2 to 59. The CRC is taken before the XOR byte is stored at
            // index 59; crc[1] and crc[0] fill the last two bytes.
            sendBuf[sendBuf.Length - 3] = ProtUtil.CalXORChecksumMatch(sendBuf, 2, sendBuf.Length - 2 - 2);
            sendBuf[sendBuf.Length - 2] = crc[1];
            sendBuf[sendBuf.Length - 1] = crc[0];
            try
            {
                // A closed port drops the frame and write exceptions are swallowed, so no failure
                // is reported.
                if (SerialBus._comPort.IsOpen)
                {
                    SerialBus._comPort.Write(sendBuf, 0, sendBuf.Length);
                }
            }
            catch
            { }
        }
    }
}
