/*
 * Holds the protocol's fixed offsets, lengths and data-type codes, most of them exposed through
 * static read-only properties, and pulls one checked frame out of a ByteBuffer. ReadCANFrame scans
 * for two 0xAA bytes in a row and takes the next byte's low nibble as the data length. It then
 * reads head, data, checksum and tail starting two bytes before that length byte, and runs an XOR
 * check over the result. It reports 0 with the frame, 1 on a checksum mismatch, or -1 when no
 * complete frame is present.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    /// <summary>
    /// 解析帧， 验证帧相关功能
    /// </summary>
    public class CANFrameHelper
    {
        private static readonly int _canFrameMinLength = 9;//6(CAN1)+2(CAN2)+1(Checksum)
        private static readonly int _canFrameMaxLength = 17;//6(CAN1)+2(CAN2)+8(DT)+Checksum
        private static readonly int _canIdLength = 4;//CAN1中的4应答实际数据个数字节
        private static readonly int _canCheckSumLength = 1;

        /// <summary>
        /// As ReadCANFrame uses it, the seven-byte head is the two 0xAA bytes, the length byte and
        /// then the CanIdLength ID bytes, so a frame's total size is head + data length + checksum
        /// + tail.
        /// </summary>
        private static readonly int _canHeadCodeLength = 7;
        private static readonly int _canTailCodeLength = 1;//末位校验码
        private static readonly int _canFuncCodePos = 3;//CAN1数据中功能码位置
        private static readonly byte _can1FlagByte = 0x24;//CAN1的起始位

        private static readonly int _can2AddrPos = 4;

        /// <summary>
        /// Index 2 is where the length byte sits in a frame returned by ReadCANFrame, because the
        /// frame starts two bytes before it; ReadCANFrame applies the same low-nibble mask as the
        /// literal 15.
        /// </summary>
        private static readonly byte _canDataLengthPos = 2;
        private static readonly byte _canDataLengthMask = 0xf;
        public static byte _can1AddrIP = 0x8;

        private static readonly byte _deviceDataType16 = 0x10;//室外负载
        private static readonly byte _deviceDataType17 = 0x11;//除湿模块类型
        private static readonly byte _deviceDataType18 = 0x12;//节能模块
        private static readonly byte _deviceDataType1C = 0x1C;//water heater switches (0x1C00 power)
        private static readonly byte _deviceDataType30 = 0x1E;//type 30: project number collision flag (7702 = 0x1E16)
        private static readonly byte _deviceDataType3F = 0x3F;//fresh air fan switches (0x3F00 power)

        /// <summary>
        /// Data bytes of a full device data frame: the position byte and 6 value bytes.
        /// </summary>
        public const int DeviceDataMaxLength = 7;

        /*数据类型按Bit位取值*/
        private static readonly HashSet<byte> _bitsDT = new HashSet<byte>
        {
            0x13,
            0x1c,0x1D,0x1E,0x1F,0x22,0x23,0x29,
            0x3D,0x3E,0x3F,0x52,0x53,0x54,0x6d,0x6e,0x6f,0x7b,
        };

        /// <summary>
        /// CAN1中调试灯状态 共32bit
        /// </summary>
        public static byte DebugKeysPos {
            get { return _debugKeysPos; }
        }

        public static int CanFrameMinLength
        {
            get { return _canFrameMinLength; }
        }

        public static int CanFrameMaxLength
        {
            get { return _canFrameMaxLength; }
        }

        public static int CanIdLength
        {
            get { return _canIdLength; }
        }

        public static int CanCheckSumLength
        {
            get { return _canCheckSumLength; }
        }

        public static int CanHeadCodeLength
        {
            get { return _canHeadCodeLength; }
        }

        public static int CanTailCodeLength
        {
            get { return _canTailCodeLength; }
        }

        public static int CanFuncCodePos
        {
            get { return _canFuncCodePos; }
        }

        public static byte Can1FlagByte
        {
            get { return _can1FlagByte; }
        }

        /// <summary>
        /// CAN2的地址域（帧内偏移值）
        /// </summary>
        public static int Can2AddrPos
        {
            get { return _can2AddrPos; }
        }

        public static byte CanDataLengthPos
        {
            get { return _canDataLengthPos; }
        }

        public static byte CanDataLengthMask
        {
            get { return _canDataLengthMask; }
        }

        public static byte DeviceDataType16
        {
            get { return _deviceDataType16; }
        }

        public static byte DeviceDataType17
        {
            get { return _deviceDataType17; }
        }

        public static byte DeviceDataType18
        {
            get { return _deviceDataType18; }
        }

        public static byte DeviceDataType1C
        {
            get { return _deviceDataType1C; }
        }

        public static byte DeviceDataType30
        {
            get { return _deviceDataType30; }
        }

        public static byte DeviceDataType3F
        {
            get { return _deviceDataType3F; }
        }

        public static HashSet<byte> BitsDT
        {
            get { return _bitsDT; }
        }

        public const ushort IDUProjectNOPos = 4112;

        /// <summary>
        /// 返回帧数据: 0正常，-1未完成，1协议未按照预定格式
        /// </summary>
        public static int ReadCANFrame(ByteBuffer bytebuf, int canFrameMinLength, out byte[] framedData)
        {
            // The buffer must be strictly longer than the given minimum; otherwise, and whenever
            // no complete frame is found, the result is -1 with null output.
            if (bytebuf.Length > canFrameMinLength)
            {
                // The stack only counts consecutive 0xAA bytes since the last other byte; a
                // non-0xAA byte seen with fewer than two before it clears the count.
                Stack<byte> stack = new Stack<byte>();
                for (int i = 0; i < bytebuf.Length; i++)
                {
                    byte b = bytebuf[i];
                    if (b == 0xAA)
                    {
                        stack.Push(bytebuf[i]);
                    }
                    else
                    {
                        // A byte that follows at least two 0xAA bytes is treated as the length
                        // byte; with three or more 0xAA bytes in a row, the frame still starts at
                        // the last two.
                        if (stack.Count > 1)
                        {
                            byte length = (byte)((int)b & 15);
                            // Returns -1 when the buffer does not yet hold the whole frame.
                            // Example: a length byte at i = 2 with low nibble 3 needs 2 + 4 + 3 +
                            // 1 + 1 + 1 = 12 bytes, which matches num = 7 + 3 + 1 + 1 = 12 read
                            // from index 0.
                            if (i + CANFrameHelper.CanIdLength + (int)length + CANFrameHelper.CanCheckSumLength + CANFrameHelper.CanTailCodeLength + 1 > bytebuf.Length)
                            {
                                break;
                            }
                            int num = CANFrameHelper.CanHeadCodeLength + (int)length + CANFrameHelper.CanCheckSumLength + CANFrameHelper.CanTailCodeLength;
                            // Reading starts two bytes back so that the frame includes its 0xAA
                            // pair.
                            byte[] array = bytebuf.Read(i - 2, num);
                            // The XOR check gets offset 2 (just past the 0xAA pair), count num -
                            // 3, and position num - 2, the byte just before the tail byte.
                            if (ProtUtil.IsXORChecksumMatch(array, 2, num - 3, num - (CANFrameHelper.CanTailCodeLength + CANFrameHelper.CanCheckSumLength)))
                            {
                                framedData = array;
                                return 0;
                            }
                            // A checksum mismatch returns 1 at once; later 0xAA pairs in the
                            // buffer are not scanned.
                            framedData = null;
                            return 1;
                        }
                        else
                            stack.Clear();
                    }

                }

            }
            framedData = null;
            return -1;
        }

        /// <summary>
        /// CAN1中调试灯值起始位置
        /// </summary>
        public static byte _debugKeysPos = 0XB5;

    }
}
