using System;

using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Sees the power-on data (types 1C and 3F) of a device while FuncCodexHelper decodes it, with
    /// the device group the UI shows. The code gives no parameter or reaction for the password
    /// itself, so the values only pass through.
    /// </summary>
    public class PowerOnPasswordDataPeeker : IDataPeek
    {
        public void PeekBool(int paramIndex, bool bres, DateTime sampleTime)
        {
        }

        public void PeekDouble(int paramIndex, double dres, DateTime sampleTime)
        {
        }

        public UIDeviceGroup CurrentGroupDevice
        {
            get;
            set;
        }

        public Device PeekingDevice
        {
            get;
            set;
        }
    }
}
