/*
 * Holds a list of devices together with the time they were sampled, as one unit to save.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Controls;
using InterfaceLib;

namespace CentralACDebugger
{
    public class SavingDevs
    {
        public List<Device> DeviceSet { get; set; }
        public System.DateTime SampleTime { get; set; }
        public SavingDevs()
        { }
    }
}
