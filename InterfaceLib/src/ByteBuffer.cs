/*
 * A byte buffer of fixed capacity used as a queue. Write appends at Length, and each Read takes
 * bytes from the front and then shifts the rest down to index 0, so unread data always starts at
 * the beginning of the array.
 */
using System;

namespace InterfaceLib
{
    public class ByteBuffer
    {
        private byte[] _byteBuf;

        public int Capacity
        {
            get;
            set;
        }

        public int Length
        {
            get;
            set;
        }

        public ByteBuffer(int capacity)
        {
            _byteBuf = new byte[capacity];
            Capacity = capacity;
            Length = 0;
        }

        public ByteBuffer(ByteBuffer buffer)
        {
            _byteBuf = new byte[buffer.Capacity];
            Capacity = buffer.Capacity;
            Length = buffer.Length;

            // The copy gets the same capacity, but only the first Length bytes are copied, which
            // are the bytes still waiting to be read.
            Buffer.BlockCopy(buffer._byteBuf, 0, _byteBuf, 0, Length);
        }
        
        public byte this[int index]
        {
            // The index is checked against the underlying array, not against Length, so bytes past
            // Length can be read without an error.
            get { return _byteBuf[index]; }
        }
       
        public int Read(byte[] buf, int size)
        {
            // If fewer than size bytes are waiting, nothing is taken out and the result is 0, so a
            // partial read never happens.
            if(Length ==0 ||Length < size)
            {
                return 0;
            }
            
            Buffer.BlockCopy(_byteBuf, 0, buf, 0, size);
            
            // Moves the remaining Length - size bytes to the front so the next read starts at
            // index 0.
            Buffer.BlockCopy(_byteBuf, size, _byteBuf, 0, Length-size);
            
            Length = Length - size;
            
            return size;
        }

        public byte[] Read(int size)
        {
            if(Length ==0 ||Length < size)
            {
                return null;
            }
           
            byte[] buf = new byte[size];
            Buffer.BlockCopy(_byteBuf, 0, buf, 0, size);

            Buffer.BlockCopy(_byteBuf, size, _byteBuf, 0, Length - size);

            Length = Length - size;
            
            return buf;
        }

        public byte[] Read(int offset, int size)
        {
            // The bytes before offset are thrown away together with the block that is returned.
            // Example: with Length 10, offset 2 and size 3, bytes 2..4 are returned, bytes 5..9
            // move to the front, and Length becomes 5.
            if(Length ==0 ||Length < offset+size)
            {
                return null;
            }
            
            byte[] buf = new byte[size];
            Buffer.BlockCopy(_byteBuf, offset, buf, 0, size);
            
            int start = size + offset;
            Buffer.BlockCopy(_byteBuf, start, _byteBuf, 0, Length - start);

            Length = Length - start;
            return buf;
        }

        public void Write(byte[] data)
        {
            // When the new data would not fit, all unread bytes are dropped (after a log line) and
            // the data is written starting at index 0.
            if(Length + data.Length > Capacity)
            {
                AppDebugInfoHelper.WriteLine("Buffer overrun");
                Length = 0;
            }
            
            Buffer.BlockCopy(data, 0, _byteBuf, Length, data.Length);
            Length += data.Length;
        }
   }
}
