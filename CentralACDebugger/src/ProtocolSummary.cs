namespace CentralACDebugger
{
    /// <summary>
    /// 协议概要: the currentProtocol setting Type_Id_Version, e.g. CAN_*_10.
    /// </summary>
    public class ProtocolSummary
    {
        public string Type { get; set; }

        public string Id { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Type_Id, the key ProtocolConfig.xml maps to the protocol's class, e.g. CAN_*.
        /// </summary>
        public string ToShortString()
        {
            return Type + "_" + Id;
        }
    }
}
