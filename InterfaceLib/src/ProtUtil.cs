using System;

namespace InterfaceLib
{
    /// <summary>
    /// 协议公用方法：校验和、字典键
    /// </summary>
    public class ProtUtil
    {
        /// <summary>
        /// CRC16 (Modbus: 0xA001, init 0xFFFF) over buf[start..end]; crc[0] low byte, crc[1] high byte.
        /// </summary>
        public static byte[] CRC16(byte[] buf, int start, int end)
        {
            ushort crc = 0xFFFF;
            for (int i = start; i <= end; i++)
            {
                crc ^= buf[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return new byte[] { (byte)(crc & 0xff), (byte)(crc >> 8) };
        }

        /// <summary>
        /// XOR of buf[start..end].
        /// </summary>
        public static byte CalXORChecksumMatch(byte[] buf, int start, int end)
        {
            byte xor = 0;
            for (int i = start; i <= end; i++)
            {
                xor ^= buf[i];
            }
            return xor;
        }

        public static bool IsXORChecksumMatch(byte[] buf, int start, int end, int checksumPos)
        {
            return CalXORChecksumMatch(buf, start, end) == buf[checksumPos];
        }

        /// <summary>
        /// The CRC of buf[start..end] closes the frame, high byte first, in the checksum field that
        /// begins at checksumPos.
        /// </summary>
        public static bool IsCRCChecksumMatch(byte[] buf, int start, int end, int checksumPos)
        {
            byte[] crc = CRC16(buf, start, end);
            return buf[buf.Length - 2] == crc[1] && buf[buf.Length - 1] == crc[0];
        }

        /// <summary>
        /// 参数键：数据类型为高字节，位置为低字节
        /// </summary>
        public static int GetKeyByDataTypeAndPos(byte dataType, byte pos)
        {
            return dataType << 8 | pos;
        }

        /// <summary>
        /// 协议键，如 CAN_6030_10
        /// </summary>
        public static string GetKeyByProtTypeDevIdAndVersion(string protType, string devId, string version)
        {
            return protType + "_" + devId + "_" + version;
        }
    }
}
