/*
 * Finds and checks frames that begin with 0x7E bytes in a ByteBuffer, keeping the frame state in
 * static fields so every caller shares it. ReadP7EFrame first runs a detection pass while oduid is
 * 0. That pass scans for two or more 0x7E bytes, picks checknum from bytes after them, and sets
 * oduid when a candidate's checksum matches. In the same call, once oduid is nonzero, a framing
 * pass scans the buffer again with that checknum and returns the first candidate frame. Later
 * calls skip detection because oduid stays set.
 */
using System.Collections.Generic;

namespace InterfaceLib
{
    public class P7EFrameHelper
    {
        public static Queue<byte> p7equeue = new Queue<byte>();

        /// <summary>
        /// ReadP7EFrame takes its minimum length as a parameter and does not read this value.
        /// </summary>
        private static int _p7eFrameMinLength = 10;
        public static int P7EFrameMinLength { get { return _p7eFrameMinLength; } }
        private static int _p7eIdLength = 2;
        public static int P7EIdLength { get { return _p7eIdLength; } }
        private static int _p7eHeadCodeLength = 9;
        public static int P7EHeadCodeLength { get { return _p7eHeadCodeLength; } }
        private static int _p7eTailCodeLength = 0;
        public static int P7ETailCodeLength { get { return _p7eTailCodeLength; } }
        /// <summary>
        /// Offset of the function code within a frame; the frame length formula starts from it:
        /// fillength = 8 + (length byte - 4) + checknum + tail + 1.
        /// </summary>
        private static int _p7eFuncCodePos = 8;
        public static int P7EFuncCodePos { get { return _p7eFuncCodePos; } }
        /// <summary>
        /// Offset of the length byte within a frame; the scan reads it as bytebuf[i + 3] because
        /// the frame is taken to start at i - 2.
        /// </summary>
        private static int _p7eDataLengthPos = 5;
        public static int P7EDataLengthPos { get { return _p7eDataLengthPos; } }
        /// <summary>
        /// Offset of the two ID bytes compared during detection: 0x30 then 0x27 selects oduid 3,
        /// and 0x30 followed by anything else selects oduid 1.
        /// </summary>
        private static int _p7eIDAddrPos = 6;
        public static int P7EIDAddrPos => _p7eIDAddrPos;


        /// <summary>
        /// Detected frame kind: 0 until detection succeeds, then 1, 2 or 3; nothing here resets it,
        /// so later calls go straight to the framing pass.
        /// </summary>
        public static int oduid = 0;
        /// <summary>
        /// Count of check bytes at the end of a frame, added into the frame length; detection sets
        /// it to 1 or 3 and the framing pass reuses it unchanged.
        /// </summary>
        public static int checknum = 0;
        /// <summary>
        /// Both sets start with the single value 19 and can be replaced through their setters.
        /// </summary>
        private static HashSet<int> _bitsDT = new HashSet<int> { 19 };
        public static HashSet<int> BitsDT { get { return _bitsDT; } set { _bitsDT = value; } }
        private static HashSet<int> _compDT = new HashSet<int> { 19 };
        public static HashSet<int> CompDT { get { return _compDT; } set { _compDT = value; } }
        /// <summary>
        /// Holds the first 60 bytes at most of the last checked frame whose bytes 2 and 3 are both
        /// 0xFF; a shorter frame leaves older trailing bytes in place.
        /// </summary>
        public static byte[] broadcastnum = new byte[60];
        /// <summary>
        /// Returns 0 with the frame in framedData on success, 1 with null when the first candidate
        /// in the framing pass cannot be read or fails its checksum, and -1 with null when no
        /// candidate is found.
        /// </summary>
        public static int ReadP7EFrame(ByteBuffer bytebuf, int p7eFrameMinLength, out byte[] framedData)
        {
            if (oduid == 0)
            {
                if (bytebuf.Length > p7eFrameMinLength)
                {
                    // Only the count matters: it tracks 0x7E bytes seen, and only a non-0x7E byte
                    // met with fewer than two held clears it, so after a marker pair every later
                    // byte is tried as a frame body starting two bytes earlier.
                    Stack<byte> templist = new Stack<byte>();
                    for (int i = 0; i < bytebuf.Length; i++)
                    {
                        if (bytebuf[i] == 0x7e)
                        {
                            templist.Push(bytebuf[i]);
                        }
                        else
                        {
                            if (templist.Count > 1)
                            {
                                // Detection reads up to bytebuf[i + 11], so it stops when fewer
                                // than 12 bytes remain from i.
                                if (i > bytebuf.Length - 1 - 11)
                                {
                                    break;
                                }
                                // The length byte counts 4 bytes beyond the data; for example 0x10
                                // gives datalength 12.
                                int datalength = bytebuf[i + 3] - 4;
                                // Byte i + 8 equal to 0x30 with byte i + 11 at 0x13 or above
                                // selects 3 check bytes; every other case selects 1.
                                if (bytebuf[i + 8] == 0x30 && bytebuf[i + 11] >= 0x13)
                                {
                                    checknum = 3;
                                }
                                else
                                {
                                    if (bytebuf[i + 8] == 0x30 && bytebuf[i + 11] < 0x13)
                                    {
                                        checknum = 1;
                                    }
                                    else
                                    {
                                        checknum = 1;

                                    }
                                }
                                // Stops scanning when the frame length plus one exceeds the
                                // buffer's total length.
                                if (_p7eFuncCodePos + datalength + checknum + _p7eTailCodeLength + 1 + 1 > bytebuf.Length)
                                {
                                    break;
                                }
                                // Example: length byte 0x10 and checknum 1 give 8 + 12 + 1 + 0 + 1
                                // = 22 bytes, read from i - 2 so the two 0x7E bytes are included.
                                int fillength = _p7eFuncCodePos + datalength + checknum + _p7eTailCodeLength + 1;
                                byte[] readlist = bytebuf.Read(i - 2, fillength);
                                if (readlist == null)
                                {
                                    break;
                                }
                                if (checknum == 1)
                                {
                                    // The XOR check starts at offset 2, past the two 0x7E bytes;
                                    // with fillength 22 and checknum 1 the other arguments are 20
                                    // and 21.
                                    if (ProtUtil.IsXORChecksumMatch(readlist, 2, fillength - (_p7eTailCodeLength + checknum) - 1, fillength - (_p7eTailCodeLength + checknum)))
                                    {
                                        // A match sets oduid but does not end the loop, so a later
                                        // matching candidate in the same buffer can overwrite it.
                                        oduid = 1;
                                        if (readlist[_p7eIDAddrPos] == 0x30 && readlist[_p7eIDAddrPos + 1] == 0x27)
                                        {
                                            oduid = 3;
                                        }
                                        else if (readlist[_p7eIDAddrPos] == 0x30 && readlist[_p7eIDAddrPos + 1] != 0x27)
                                        {
                                            oduid = 1;
                                        }
                                    }
                                    else
                                    {
                                        // On a mismatch the marker count is kept, so the next byte
                                        // is tried as another frame body.
                                        continue;
                                    }
                                }
                                else if (checknum == 2)
                                {
                                    // This CRC check starts at offset 0, so it covers the 0x7E
                                    // bytes too.
                                    if (ProtUtil.IsCRCChecksumMatch(readlist, 0, fillength - (_p7eTailCodeLength + checknum) - 1, fillength - (_p7eTailCodeLength + checknum)))
                                    {
                                        oduid = 2;
                                    }
                                    else
                                    {

                                        continue;
                                    }
                                }
                                else if (checknum == 3)
                                {
                                    // With three check bytes both the XOR and the CRC check must
                                    // pass with the same offsets; a 12-byte data field gives
                                    // fillength 24 and offsets 2, 20 and 21.
                                    if (ProtUtil.IsXORChecksumMatch(readlist, 2, fillength - (_p7eTailCodeLength + checknum) - 1, fillength - (_p7eTailCodeLength + checknum)) && ProtUtil.IsCRCChecksumMatch(readlist, 2, fillength - (_p7eTailCodeLength + checknum) - 1, fillength - (_p7eTailCodeLength + checknum)))
                                    {
                                        oduid = 1;
                                        if (readlist[_p7eIDAddrPos] == 0x30 && readlist[_p7eIDAddrPos + 1] == 0x27)
                                        {
                                            oduid = 3;
                                        }
                                        else if (readlist[_p7eIDAddrPos] == 0x30 && readlist[_p7eIDAddrPos + 1] != 0x27)
                                        {
                                            oduid = 1;
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                templist.Clear();
                            }
                        }
                    }
                }
            }

            // Not an else: detection that succeeds in this call is followed at once by the framing
            // pass on the same buffer.
            if (oduid > 0)
            {
                if (bytebuf.Length > p7eFrameMinLength)
                {
                    Stack<byte> templist = new Stack<byte>();
                    for (int i = 0; i < bytebuf.Length; i++)
                    {
                        if (bytebuf[i] == 0x7e)
                        {
                            templist.Push(bytebuf[i]);
                        }
                        else
                        {
                            if (templist.Count > 1)
                            {
                                // The framing pass only reads ahead to bytebuf[i + 3], so it needs
                                // four bytes from i.
                                if (i > bytebuf.Length - 1 - 4)
                                {
                                    break;
                                }
                                // checknum is not recomputed here; the value chosen during
                                // detection applies to every frame read afterwards.
                                int datalength = bytebuf[i + 3] - 4;

                                if (_p7eFuncCodePos + datalength + checknum + _p7eTailCodeLength + 1 + 1 > bytebuf.Length)
                                {
                                    break;
                                }
                                int fillength = _p7eFuncCodePos + datalength + checknum + _p7eTailCodeLength + 1;
                                byte[] readlist = bytebuf.Read(i - 2, fillength);
                                if (readlist == null)
                                {
                                    // Here a failed read returns 1, whereas detection stops
                                    // scanning instead.
                                    framedData = null; return 1;
                                }
                                if (checknum == 1)
                                {
                                    if (ProtUtil.IsXORChecksumMatch(readlist, 2, fillength - (_p7eTailCodeLength + checknum) - 1, fillength - (_p7eTailCodeLength + checknum)))
                                    {
                                        framedData = readlist;
                                        // Frames with 0xFF in both bytes 2 and 3 are also copied
                                        // into broadcastnum before returning.
                                        if (readlist[2] == 0xff && readlist[3] == 0xff&& oduid <= 3)
                                        {
                                            for (int j=0;j< readlist.Length && j < broadcastnum.Length;j++)
                                            {
                                                broadcastnum[j] = readlist[j];
                                            }
                                        }
                                        return 0;
                                    }
                                    else
                                    {

                                        // A mismatch here ends the call with 1 instead of trying
                                        // later bytes, so only the first candidate after a marker
                                        // pair can be returned.
                                        framedData = null;
                                        return 1;
                                    }
                                }
                                else if (checknum == 2)
                                {
                                    if (ProtUtil.IsCRCChecksumMatch(readlist, 0, fillength - (_p7eTailCodeLength + checknum) - 1, fillength - (_p7eTailCodeLength + checknum)))
                                    {
                                        framedData = readlist; return 0;
                                    }
                                    else
                                    {

                                        framedData = null; return 1;
                                    }
                                }
                                else if (checknum == 3)
                                {
                                    if (ProtUtil.IsXORChecksumMatch(readlist, 2, fillength - (_p7eTailCodeLength + checknum) - 1, fillength - (_p7eTailCodeLength + checknum)) && ProtUtil.IsCRCChecksumMatch(readlist, 2, fillength - (_p7eTailCodeLength + checknum) - 1, fillength - (_p7eTailCodeLength + checknum)))
                                    {
                        
                                        framedData = readlist;
                                        if (readlist[2] == 255 && readlist[3] == 255 && oduid <= 3)
                                        {
                                            for (int j = 0; j < readlist.Length && j < broadcastnum.Length; j++)
                                            {
                                                broadcastnum[j] = readlist[j];
                                            }
                                        }
                                        return 0;
                                    }
                                    else
                                    {
                        
                                        framedData = null;
                                        return 1;
                                    }
                                }
                            }
                            else
                            {
                                templist.Clear();
                            }
                        }
                    }
                }
            }
            // Reached when oduid is still 0, the buffer is too short, no marker pair has enough
            // bytes after it, or checknum matches none of the branches.
            framedData = null; return -1;


        }
    }
}
