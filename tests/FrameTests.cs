/*
 * Checks the two serial framers against frames built byte by byte here. ReadCANFrame and
 * ReadP7EFrame each cut a frame out of a ByteBuffer only when it is whole and its XOR checksum
 * matches, returning 0 for a frame, 1 for a rejected one and -1 while bytes are still missing.
 * ChecksumsAndKeys pins ProtUtil's XOR, CRC-16 and key helpers.
 */
using InterfaceLib;
using Xunit;

namespace CentralACDebugger.Tests
{
    public class FrameTests
    {
        /// <summary>AA AA | len | func | can2 | can1 | dt | data | XOR(2..) | FF</summary>
        internal static byte[] CanFrame(byte func, byte can2, byte can1, byte dt, params byte[] data)
        {
            // Nine bytes of framing surround the data: with 4 data bytes the frame is 13 long, its
            // length byte is 0x84, the XOR covers indexes 2 to 10 and lands at 11, and 0xFF ends
            // it at 12.
            var f = new byte[9 + data.Length];
            f[0] = f[1] = 0xAA;
            f[2] = (byte)(0x80 | data.Length);
            f[3] = func; f[4] = can2; f[5] = can1; f[6] = dt;
            data.CopyTo(f, 7);
            f[f.Length - 2] = ProtUtil.CalXORChecksumMatch(f, 2, f.Length - 3);
            f[f.Length - 1] = 0xFF;
            return f;
        }

        /// <summary>7E 7E | fc | fcEx | 0 | count | id | id | cmd | data | XOR(2..)</summary>
        static byte[] P7EFrame()
        {
            var f = new byte[] { 0x7E, 0x7E, 0xE0, 0xFF, 0x00, 10, 0x30, 0x01, 0x81, 0x12, 0x00, 0x34, 0x56, 0x78, 0x9A, 0x00 };
            f[15] = ProtUtil.CalXORChecksumMatch(f, 2, 14);
            return f;
        }

        static ByteBuffer Buffer(params byte[][] parts)
        {
            var buf = new ByteBuffer(1024);
            foreach (var p in parts) buf.Write(p);
            return buf;
        }

        [Fact]
        public void CanFrameIsCutOutOnlyWhenItsChecksumMatches()
        {
            byte[] frame = CanFrame(0x24, 0x01, 0x08, 0x10, 1, 2, 3, 4);
            // Two stray bytes come before the frame, and the buffer ends empty, so they are
            // consumed along with it.
            var buf = Buffer(new byte[] { 0x00, 0x13 }, frame);

            Assert.Equal(0, CANFrameHelper.ReadCANFrame(buf, CANFrameHelper.CanFrameMinLength, out byte[] framed));
            Assert.Equal(frame, framed);
            Assert.Equal(0, buf.Length);

            // Flipping one bit of the second data byte leaves the XOR stale, so the frame is
            // rejected.
            frame[8] ^= 0x40;
            Assert.Equal(1, CANFrameHelper.ReadCANFrame(Buffer(frame), CANFrameHelper.CanFrameMinLength, out framed));
            Assert.Null(framed);
        }

        [Fact]
        public void CanFrameNotYetWholeWaitsForMoreBytes()
        {
            byte[] frame = CanFrame(0x24, 0x01, 0x08, 0x10, 1, 2, 3, 4, 5, 6);
            // Six data bytes make 15; the first 12 are not enough, and they must stay buffered
            // until the rest arrives.
            var buf = Buffer(frame[..12]);
            Assert.Equal(-1, CANFrameHelper.ReadCANFrame(buf, CANFrameHelper.CanFrameMinLength, out _));
            buf.Write(frame[12..]);
            Assert.Equal(0, CANFrameHelper.ReadCANFrame(buf, CANFrameHelper.CanFrameMinLength, out byte[] framed));
            Assert.Equal(frame, framed);
        }

        [Fact]
        public void P7EFrameIsCutOutOnlyWhenItsChecksumMatches()
        {
            // The P7E command tests lock the same object, since xUnit may run test classes in
            // parallel and these tests set P7EFrameHelper's static fields.
            lock (typeof(P7EFrameHelper))
            {
                // The first frame seen only settles the unit kind and checksum width (static state).
                P7EFrameHelper.oduid = 0;
                byte[] frame = P7EFrame();
                var buf = Buffer(frame, frame, new byte[] { 0x00 });

                Assert.Equal(0, P7EFrameHelper.ReadP7EFrame(buf, P7EFrameHelper.P7EFrameMinLength, out byte[] framed));
                Assert.Equal(frame, framed);
                Assert.Equal(1, P7EFrameHelper.oduid);

                frame[12] ^= 0x01;
                Assert.Equal(1, P7EFrameHelper.ReadP7EFrame(Buffer(frame, new byte[] { 0x00 }), P7EFrameHelper.P7EFrameMinLength, out framed));
                Assert.Null(framed);
            }
        }

        [Fact]
        public void ChecksumsAndKeys()
        {
            // CRC-16 (Modbus) check value of "123456789" is 0x4B37, low byte first.
            byte[] data = System.Text.Encoding.ASCII.GetBytes("xx123456789");
            Assert.Equal(new byte[] { 0x37, 0x4B }, ProtUtil.CRC16(data, 2, 10));

            var frame = new byte[] { 0x7E, 0x7E, 1, 2, 3, 0, 0, 0 };
            frame[5] = ProtUtil.CalXORChecksumMatch(frame, 2, 4);
            byte[] crc = ProtUtil.CRC16(frame, 2, 4);
            // The CRC goes after the XOR byte high byte first, the reverse of the order CRC16
            // returns it in.
            frame[6] = crc[1]; frame[7] = crc[0];
            // 1 ^ 2 ^ 3 is 0, so the XOR byte here is 0.
            Assert.Equal(0, frame[5]);
            Assert.True(ProtUtil.IsXORChecksumMatch(frame, 2, 4, 5));
            Assert.True(ProtUtil.IsCRCChecksumMatch(frame, 2, 4, 5));
            frame[3] = 9;
            Assert.False(ProtUtil.IsCRCChecksumMatch(frame, 2, 4, 5));

            // A key holds the data type in its high byte and the position in its low byte.
            Assert.Equal(0x1234, ProtUtil.GetKeyByDataTypeAndPos(0x12, 0x34));
            Assert.Equal("CAN_6030_10", ProtUtil.GetKeyByProtTypeDevIdAndVersion("CAN", "6030", "10"));
        }
    }
}
