/*
 * Represents a device of unknown kind that is given three double parameters, each set to -1, as
 * soon as it is built.
 */
using System;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 未知设备
    /// </summary>
    public class NullDevice : Device
    {
        public NullDevice()
        {
            InitDeviceInfo();
        }

        protected void InitDeviceInfo()
        {
            // A single timestamp is taken so that all three seeded entries carry the same time.
            DateTime curTime = DateTime.Now;
            // 为处理方便，在设备组中添加三条必须的参数
            AddDoubleValue(16, 0, (double)(-1), curTime);

            AddDoubleValue(16, 2, (double)(-1), curTime);

            AddDoubleValue(16, 4, (double)(-1), curTime);
        }
    }
}
