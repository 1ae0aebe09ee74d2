/*
 * Holds a playback device's group number, address, protocol versions, device id and project
 * number; the virtual GetFrame returns null here and can be overridden to build a frame.
 */
using System;

namespace CentralACDebugger
{
    public class PlaybackDeviceBase
    {
        /// <summary>
        /// 默认 0
        /// </summary>
        public byte GroupNO { get; set; }
        public byte DevAddr { get; set; }
        public UInt16 MainProtVersion { get; set; }
        public UInt16 DevProtVersion { get; set; }
        public UInt16 DevId { get; set; }
        public UInt16 ProjectNO { get; set; }
        public virtual byte[] GetFrame()
        {
            return null;
        }
    }
}
