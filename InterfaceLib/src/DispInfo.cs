using System.Collections.Concurrent;
using System.Threading;

namespace InterfaceLib
{
    /// <summary>
    /// 显示信息
    /// </summary>
    public class DispInfo
    {
        /// <summary>
        /// 帧函数委托
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="frameMinLength"></param>
        /// <param name="framedData"></param>
        /// <returns></returns>
        public delegate int FrameFunction(ByteBuffer buf, int frameMinLength, out byte[] framedData);
        /// <summary>
        /// 内部缓冲区
        /// </summary>
        public ByteBuffer InnerBuffer { get; set; }
        /// <summary>
        /// 缓冲队列
        /// </summary>
        public ConcurrentQueue<byte[]> RecvQueue { get; set; }
        /// <summary>
        /// 是否继续还是结束
        /// </summary>
        public bool IsContinuing { get; set; }

        /// <summary>
        /// 协议ID
        /// </summary>
        protected string _protocolID = "-1";
        public string ProtocolID
        {
            get { return _protocolID; }
            set { _protocolID = value; }
        }

        /// <summary>
        /// 是否正在获取ID
        /// </summary>
        protected bool _isIDFetching = true;
        public bool IsIDFetching
        {
            get { return _isIDFetching; }
            set { _isIDFetching = value; }
        }
        /// <summary>
        /// 状态数据
        /// </summary>
        public object StateData { get; set; }
        /// <summary>
        /// 在线程线程中运行方法
        /// </summary>
        public DispInfo.FrameFunction FrameFunctionInternal { get; set; }
        /// <summary>
        /// 线程函数
        /// </summary>
        public ParameterizedThreadStart ThreadFunc { get; set; }
        /// <summary>
        /// 最小帧长度
        /// </summary>
        public int FrameMinLength { get; set; }
    }
}
