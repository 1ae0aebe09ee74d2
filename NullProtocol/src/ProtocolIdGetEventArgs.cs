/*
 * Carries the result of identification to ProtocolIdGet subscribers: the detected ProtocolType,
 * its display name such as "CAN", and the protocol ID.
 */
using System;

namespace NullProtocol
{
    public class ProtocolIDGetEventArgs : EventArgs
    {
        public string ProtocolID { get; set; }
        public string ProtTypeName { get; set; }
        public ProtocolType ProtType { get; set; }

        public ProtocolIDGetEventArgs(ProtocolType protType, string protTypeName, string protId)
        {
            ProtType = protType;//CompDispInfo.ProtocolType
            ProtTypeName = protTypeName;
            ProtocolID = protId;
        }
    }
}
