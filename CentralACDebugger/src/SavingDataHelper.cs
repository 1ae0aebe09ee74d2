/*
 * Records raw (unframed) and framed byte packets for testing through two BinaryDataFileHelper
 * instances in the database base directory, tagged "pre" and "post". The constructor builds both
 * helpers, then starts a thread that calls Save on each once a second until Close sets the closing
 * flag. The helpers and that flag are static, so they are shared by all instances: building a new
 * instance replaces the helpers for everyone, and the IsRecord properties need a constructor to
 * have run first.
 */
using System.Threading;

using InterfaceLib;

namespace CentralACDebugger
{
    /// <summary>
    /// 添加数据保存功能，为测试方便
    /// </summary>
    public class SavingDataHelper : IBinaryDataRecord
    {
        protected static BinaryDataFileHelper _preHelper;
        protected static BinaryDataFileHelper _postHelper;
        protected static bool _isClosing = false;

        protected Thread _savingThread;

        public static bool IsRecordUnFramedData
        {
            get
            {
                return _preHelper.IsEnable;
            }
            set
            {
                // Enabling also calls InitWriterStream, while disabling only clears the flag.
                _preHelper.IsEnable = value;
                if (_preHelper.IsEnable)
                {
                    _preHelper.InitWriterStream();
                }
            }
        }
        public static bool IsRecordFramedData
        {
            get
            {
                return _postHelper.IsEnable;
            }
            set
            {
                _postHelper.IsEnable = value;
                if (_postHelper.IsEnable)
                {
                    _postHelper.InitWriterStream();
                }
            }
        }

        protected string _dataDir = AppConfig.DatabaseBaseDir;
        public Devices DeviceSet { get; set; }

        public SavingDataHelper(Devices devSet)
        {
            // These are static fields, so each construction replaces the helpers that the
            // recording methods and properties use.
            _preHelper = new BinaryDataFileHelper(_dataDir, "pre");
            _postHelper = new BinaryDataFileHelper(_dataDir, "post");
            this.DeviceSet = devSet;
            // The helper references travel to the thread in a SavingInfo, so the thread function
            // can stay static.
            SavingInfo info = new SavingInfo();
            info.PreHelper = SavingDataHelper._preHelper;
            info.PostHelper = SavingDataHelper._postHelper;
            info.DeviceSet = this.DeviceSet;
            this._savingThread = new Thread(new ParameterizedThreadStart(SavingDataHelper.ThreadFunc));
            this._savingThread.Name = "SavingDataHelper:savingThread"; 
            // The thread is not marked as background, so it keeps running until Close sets the
            // flag.
            this._savingThread.Start(info);
        }

        private class SavingInfo
        {
            public BinaryDataFileHelper PreHelper { get; set; }
            public BinaryDataFileHelper PostHelper { get; set; }
            public Devices DeviceSet { get; set; }
        }

        /// <summary>
        /// 开启一线程，定时保存数据
        /// </summary>
        /// <param name="threadInfo">SavingInfo</param>
        private static void ThreadFunc(object threadInfo)
        {
            SavingInfo info = threadInfo as SavingInfo;
            int count = 0;

            // Once Close has set the static flag, this thread stops after its current sleep, and a
            // thread started later runs no passes at all.
            while (!_isClosing)
            {
                info.PreHelper.Save();
                info.PostHelper.Save();
                if (++count % 3 == 0)
                {
                    count = 0;
                }
                // Packets added between passes are handed to Save at most about one second later.
                Thread.Sleep(1000);
            }
        }

        public void Close()
        {
            // The loop checks this flag only between one-second sleeps, so it can take up to a
            // second to stop.
            _isClosing = true;
        }
        public void RecordFramedData(byte[] data)
        {
            // Framed data goes to the "post" helper and unframed data to the "pre" helper, and the
            // saving thread calls Save on both.
            _postHelper.AddPacket(data); 
        }
        public void RecordUnFramedData(byte[] data)
        {
            _preHelper.AddPacket(data); 
        }
    }
}
