/*
 * Lists the machine's serial ports as COM names, with duplicates removed and sorted by port
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace CentralACDebugger
{
    class SerialList
    {
        public List<string> GetSerials()
        {
            List<string> serialPorts = new List<string>();
            List<int> nPorts = new List<int>();
            foreach (string str in SerialPort.GetPortNames())
            {
                // Drops the first three characters, the COM prefix; int.Parse throws on any name
                // that does not end in digits.
                int portNumber = int.Parse(str.Substring(3));
                if (!nPorts.Contains(portNumber))
                {
                    nPorts.Add(portNumber);
                }
            }
            // The numeric sort puts COM2 before COM10, which a string sort would not.
            nPorts.Sort();
            foreach (int n in nPorts)
            {
                serialPorts.Add("COM" + n.ToString());
            }

            return serialPorts; 
        }
    }
}
