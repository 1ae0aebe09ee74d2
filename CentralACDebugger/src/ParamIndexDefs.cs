namespace CentralACDebugger
{
    /// <summary>
    /// Parameter indexes of the first value group (data type 0x10 in the high byte, position in the
    /// low byte), as Devices reads them when it records a device: 4112 is the project number.
    /// </summary>
    public enum ACPreGrp1ValDefs : ushort
    {
        ProjectNO = 0x1010,
    }

    /// <summary>
    /// 标准属性类: the data type that carries a device's identity values (0x10).
    /// </summary>
    public enum CANMsgTagForPC7E : byte
    {
        categoryclassid_std_prop = 0x10,
    }

    /// <summary>
    /// Positions in the standard properties: template version, device version and device id as the
    /// identity block reads them (0, 2, 4), and the project number (0x10).
    /// </summary>
    public enum CANMsgStdPropMisc : byte
    {
        std_devinfo_step4_maintemplateversion = 0x00,
        std_devinfo_step4_templateversion = 0x02,
        std_devinfo_step1_devid = 0x04,
        std_projectNO = 0x10,
    }
}
