/*
 * Logs raw byte packets to numbered text files as hex lines: producers call AddPacket, which
 * queues data while logging is enabled, and Save later drains the queue under a timestamp line.
 * InitWriterStream must have opened a file before a Save writes anything, because WriteLine reads
 * the file stream's length. Files roll over to the next available name once they pass the size
 * limit.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Text;

namespace CentralACDebugger
{
    public class BinaryDataFileHelper
    {
        #region Fields & Props
        protected string _dataDir { get; set; }
        protected string _fileNamePrefix;
        protected int _fileNameCnt = 0;
        protected int _maxFileSize = 1024 * 1024 * 10;//10MB
        protected string _currentFileName;

        protected StreamWriter _ws;
        protected FileStream _fs;

        protected bool _isEnable = false;
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                // Switching the flag either way discards queued packets, so nothing queued before
                // a change is written after it.
                _isEnable = value;

                //clear cache
                while (!_dataQueue.IsEmpty)
                {
                    byte[] d;
                    _dataQueue.TryDequeue(out d);
                }
            }
        }

        protected bool _isWriteStreamInited = false;

        protected readonly ConcurrentQueue<byte[]> _dataQueue = new ConcurrentQueue<byte[]>();
        #endregion

        public BinaryDataFileHelper(string dataDir, string filePrefix)
        {
            _dataDir = dataDir;
            _fileNamePrefix = filePrefix;
        }

        //获取可用的文件名及相应的输出流
        protected void GetAvailableFile()
        {
            // The counter is passed by reference so each roll-over continues numbering after the
            // last file found; FileMode.Append opens an existing file at its end or creates it.
            _currentFileName = Utils.FindAvailableTxtFileName(_dataDir, _fileNamePrefix, ref _fileNameCnt);

            _fs = new FileStream(_currentFileName, FileMode.Append, FileAccess.Write);

            _ws = new StreamWriter(_fs);
        }

        public void InitWriterStream()
        {
            if (!_isWriteStreamInited)
            {
                _isWriteStreamInited = true;

                GetAvailableFile();
            }
        }

        protected void WriteLine(byte[] bytes)
        {
            if (! IsEnable)
            {
                return;
            }

            //文件大于max时, 切换文件
            if (_fs.Length > _maxFileSize)
            {
                // Once the file passes 10 MB (10485760 bytes) the writer is closed, which also
                // closes its FileStream, and the next numbered file is opened; the length counts
                // only bytes already flushed from the writer's buffer.
                _ws.Close();
                _ws = null;  

                GetAvailableFile();
            }

            if (_ws != null)
            {
                _ws.WriteLine(FormatString(bytes));
            }
        }

        protected void WriteTimeMark()
        {
            // The timestamp is written only when packets are waiting, so an empty Save adds
            // nothing to the file.
            if (!_dataQueue.IsEmpty && _ws != null)
            {
                _ws.WriteLine(DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss"));
            }
        }

        protected string FormatString(byte[] data)
        {
            StringBuilder sb = new StringBuilder();

            // Each byte becomes two uppercase hex digits and a space, so {0x0A, 0xFF} gives 0A FF
            // with a trailing space.
            for (int i = 0; i < data.Length; ++i)
            {
                sb.AppendFormat("{0:X2}", data[i]);
                sb.Append(" ");
            }

            return sb.ToString();
        }

        public void Close()
        {
            if (_ws != null)
            {
                _ws.Close();
            }
        }

        public void AddPacket(byte[] data)
        {
            if (IsEnable)
            {
                _dataQueue.Enqueue(data);
            }
        }

        public void Save()
        {    
            WriteTimeMark();

            while ( ! _dataQueue.IsEmpty)
            {
                byte[] bytes;
                if (_dataQueue.TryDequeue(out bytes))
                {
                    WriteLine(bytes);
                }
            }
        }
    }
}
