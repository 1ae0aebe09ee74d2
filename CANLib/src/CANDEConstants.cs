namespace CANLib
{
    /// <summary>
    /// Data types (frame byte 6) of the CAN control frames. Each value is the data type of a
    /// parameter index (data type &lt;&lt; 8 | position) or literal frame that the same setting uses.
    /// </summary>
    public static class CANDEControlCode
    {
        /// <summary>Debug keys and settings of the ODU control board: the 0x71 frames at CANFrameHelper.DebugKeysPos.</summary>
        public const byte RS485_CMD_SETTING_ADDR = 0x71;

        /// <summary>Fresh air fan switches: NewFANPowerCtrlCmd reads 31488 = 0x7B00; 0x7B literal frames.</summary>
        public const byte RS485_CMD_NEW_FAN_OPERATION_LIMIT = 0x7B;

        /// <summary>Fresh air fan control settings: 32000 = 0x7D00, 32001 = 0x7D01; 125 literal frames.</summary>
        public const byte RS485_CMD_NEW_FAN_CTRL_SETTING = 0x7D;

        /// <summary>Position of the outdoor temperature correction: OutdoorTempForIDUAtLowPressCmd reads 8402 = 0x20D2.</summary>
        public const byte COMMON_ODUTEMPMODIFYVALUE = 0xD2;
    }

    /// <summary>
    /// CAN1 addresses of the outdoor units of a group (8 to 11).
    /// </summary>
    public static class CANDEAddress
    {
        /// <summary>Master ODU (control board), the _masterAddr 8 of the commands.</summary>
        public const byte CTRLBOARD_105_ADDRESS = 8;

        public const byte ODU_MODULE_202_ADDRESS = 9;

        public const byte ODU_MODULE_203_ADDRESS = 10;

        public const byte ODU_MODULE_204_ADDRESS = 11;
    }

    /// <summary>
    /// Data types of the E5 setting frames.
    /// </summary>
    public enum DataType : byte
    {
        /// <summary>Bit settings: 0x6F literal bool frames; SetCancelFilterDirtyAlarmCmd reads 28433 = 0x6F11.</summary>
        BOOL = 0x6F,

        /// <summary>Debug keys: 0x71 frames at CANFrameHelper.DebugKeysPos.</summary>
        DEBUG_KEYS = 0x71,

        /// <summary>As SetOutdoorMaxRelaHumidityCmd, the sibling of the one user, sends (124).</summary>
        USMALLINT = 0x7C,

        /// <summary>Fresh air fan byte settings: 32002, 32011, 32012 = 0x7D02, 0x7D0B, 0x7D0C.</summary>
        UTINYINT = 0x7D,
    }

    /// <summary>
    /// Positions (frame byte 7) of the E5 setting frames; most are the low byte of the parameter
    /// index the same command reads.
    /// </summary>
    public enum FlagBit : byte
    {
        /// <summary>SetIDUBackWindTsorCoolAdjustValueCmd: 8456 = 0x2108.</summary>
        DEBUG_COIL = 0x08,

        /// <summary>SetIDUBackWindTsorHeatAdjustValueCmd: 8457 = 0x2109.</summary>
        DEBUG_IDU_BACK_WIND_TSOR_HEAT_ADJUST = 0x09,

        /// <summary>SetIDUHeatAreaProtCmd: 8458 = 0x210A.</summary>
        DEBUG_IDU_HEAT_AREA_PROT = 0x0A,

        /// <summary>SetDCNewFANStaticPresCmd: 8464 = 0x2110.</summary>
        DC_FAHREN = 0x10,

        /// <summary>SetCancelFilterDirtyAlarmCmd: 28433 = 0x6F11.</summary>
        SET_CANCEL_FILTERING_NETWORK_CLEANING = 0x11,

        /// <summary>SetFHWaterTempAutoCmd: 7195 = 0x1C1B.</summary>
        DEBUG_FH_WATER_TEMP_AUTO = 0x1B,

        /// <summary>No index given: a position no other BOOL (0x6F) frame uses.</summary>
        SET_WATCHFIRE_DOUBLE_HEAT = 0x31,

        /// <summary>No index given: a position no other 0x7C frame uses (1 is the outdoor humidity).</summary>
        DEBUG_INDOOR_RELA_HUMIDITY = 0x00,

        /// <summary>SetNewFANIndoorAirLevelCmd: 32002 = 0x7D02.</summary>
        INDOOR_FAHREN_AIR = 0x02,

        /// <summary>SetNewFANIndoorBoxLEDOnoffCmd: 32011 = 0x7D0B.</summary>
        ILED_CONTROL_COMMAND = 0x0B,

        /// <summary>SetNewFANIndoorBoxLEDModeCmd: 32012 = 0x7D0C.</summary>
        SET_LED_MODE = 0x0C,
    }
}
