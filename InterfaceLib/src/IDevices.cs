/*
 * Finds and adds devices keyed by a node index and an internal index, updates a node's clock text
 * and returns the current group.
 */
using System;

namespace InterfaceLib
{
    public interface IDevices
    {
        Device GetDeviceByIp(ushort nodeIndex, ushort internalIndex);

        void AddDeviceBytIp(ushort nodeIndex, ushort internalIndex, Device dev);

        void UpdateCurrentClock(ushort nodeIndex, String clockString);

        UIDeviceGroup GetCurrentDeviceGroup();
    }
}
