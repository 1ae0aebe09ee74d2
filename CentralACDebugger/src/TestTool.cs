/*
 * Replays captured frames for testing. TestDataHelper opens a StreamReader on a fixed file.
 * StartTest runs a background thread that reads it line by line without end, rewinding at end of
 * file. From each line the thread takes a hex byte sequence that starts with "aa aa" and ends with
 * "ff", and passes the bytes to the receiver registered under "TestTool" in
 * App.DbgContext.Receivers. StopTest aborts that thread.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

using InterfaceLib;

namespace CentralACDebugger
{
    public class TestDataHelper
    {
        public string DataFileName { get; set; }
        private StreamReader _reader;

        public TestDataHelper(string fileName)
        {
            this.DataFileName = fileName;
        }

        public StreamReader GetStreamReader()
        {
            _reader = new StreamReader(DataFileName);
            return _reader;
        }
    }

    public class TestTool
    {
        public IProtocol NextReceiver { get; set; }
        /// <summary>
        /// Fixed path; GetStreamReader throws if this file does not exist.
        /// </summary>
        protected TestDataHelper _testHelper = new TestDataHelper("C:\\EH1TestData\\D_01.txt");
        private Thread _testThread;

        private class DispInfo
        {
            public IProtocol Receiver { get; set; }
            public StreamReader Reader { get; set; }
        }
        public static void ThreadFunc(object dispInfo)
        {
            StreamReader reader = (dispInfo as DispInfo).Reader;
            // The match starts at "aa aa" and, being greedy, runs to the last "ff" word on the
            // line: "t=1 aa aa 01 02 ff" gives "aa aa 01 02 ff", which becomes the bytes AA AA 01
            // 02 FF.
            string pattern = "aa aa[\\w\\s]+ff\\b";
            while (true)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    // At end of file the stream is rewound, so the data repeats until the thread
                    // is stopped.
                    reader.BaseStream.Seek(0, SeekOrigin.Begin);
                    line = reader.ReadLine();
                }
                // The receiver is looked up on every line, so replacing the "TestTool" entry takes
                // effect on the next line; a missing entry throws.
                IProtocol receiver = App.DbgContext.Receivers["TestTool"];

                Match m = Regex.Match(line, pattern, RegexOptions.IgnoreCase);

                // A line with no match is skipped, but the thread still sleeps before reading the
                // next one.
                if (m.Value.Length != 0)
                {
                    string[] strBytes = m.Value.Split(' ');
                    byte[] hexBytes = new byte[strBytes.Length];

                    for (int i = 0; i < hexBytes.Length; i++)
                    {
                        // Any token that is not valid hex throws here, and nothing in this method
                        // catches it.
                        hexBytes[i] = Convert.ToByte(strBytes[i], 16);
                    }

                    receiver.Recv(hexBytes);
                }
                // The 10 ms pause paces replay to at most about one hundred lines a second.
                Thread.Sleep(10);
            }
        }

        public void StartTest()
        {
            this._testThread = new Thread(new ParameterizedThreadStart(ThreadFunc));
            DispInfo info = new DispInfo();
            info.Receiver = this.NextReceiver;
            info.Reader = this._testHelper.GetStreamReader();
            this._testThread.Name = "TestDataHelper:testThread"; 
            // As a background thread, it does not keep the process alive.
            this._testThread.IsBackground = true;
            this._testThread.Start(info);
        }
        
        public void StopTest()
        {
            // StartTest must have run first; before that, _testThread is null.
            this._testThread.Abort();
        }
    }
}
