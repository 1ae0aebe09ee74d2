/*
 * Receives decoded values for a device address and start position, optionally with a display name,
 * plus a lost-focus notice.
 */
using System;

namespace InterfaceLib
{
    public interface IDevDataUpdated
    {
        void UpdateUIDevData<T>(int devAddr, int beginPos, T val, DateTime sampleTime) where T : IConvertible;

        void UpdateUIDevDataWithDevName<T>(String devDispName, int devAddr, int beginPos, T val, DateTime sampleTime) where T : IConvertible;

        void OnLostFocus();
    }
}
