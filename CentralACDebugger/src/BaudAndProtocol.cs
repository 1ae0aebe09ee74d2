using System;

namespace CentralACDebugger
{
    /// <summary>
    /// 自动识别的协议及波特率
    /// </summary>
    public class BaudAndProtocol
    {
        /// <summary>
        /// 协议名称
        /// </summary>
        public string ProtocolName
        {
            get;
            set;
        }

        /// <summary>
        /// 波特率
        /// </summary>
        public int Baud
        {
            get;
            set;
        }

        /// <summary>
        /// 配图，配合ListBox标签使用
        /// </summary>
        public String Image
        {
            // Used as the image source shown in the ListBox item.
            get;
            set;
        }
    }
}
