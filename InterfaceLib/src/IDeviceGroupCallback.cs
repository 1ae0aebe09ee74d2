/*
 * Defines device group categories and the callback through which a plugin reaches one device
 * group. Through it a plugin can reach the group's devices, address, type, category and protocol
 * metadata, read parameter and display values, and pass command bytes.
 */
using System;
using System.Windows;

namespace InterfaceLib
{
    /// <summary>
    /// Values follow declaration order, so inserting members shifts later ones: None is 7, ODU is 8
    /// and P7E04 is 15.
    /// </summary>
    public enum DevGroupCat
    {
        AC,
        BACNetGW,
        ModbusGW,
        IOController,
        UDU,
        HHW,
        FHW,
        None,
        // Categories the CAN protocol plugin (CANLib) tells apart.
        ODU,
        IDU,
        ODU_CTL,
        IDU_CTL_BROADCAST,
        // Unit series of the P7E protocol (P7EProtHelper: 7E01 ... 7E04).
        P7E01,
        P7E02,
        P7E03,
        P7E04
    }

    public interface IDeviceGroupCallback
    {
        SortedNotifyDictionary<int, Device> Devices { get; set; }

        String Name { get; set; }

        int Addr { get; set; }

        string DevType { get; set; }

        DevGroupCat DeviceGroupCat { get; set; }

        ProtocolMeta ProtMeta { get; set; }

        double GetParamDValue(int index);

        string GetDispValue(int devAddr, int paramIndex);

        Device GetDevice(int addr);

        ProtocolMeta GetProtocolMeta(String protMetaId);

        void OutputCmd(byte[] cmdData);

        /// <summary>
        /// Unlike OutputCmd, this also takes the target device address.
        /// </summary>
        void OutputCmdEx(Int32 devAddr, byte[] cmdData);
    }
}
