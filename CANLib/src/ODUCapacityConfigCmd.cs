/*
 * Applies an option from protocol metadata parameter 4413, shown with a "%" unit, to every device
 * group in DeviceGroups. For each group, the chosen key is converted to a byte code and passed to
 * CreateByteFrame. Each call uses the 105 control-board address, the setting-address control code
 * and CANFrameHelper.DebugKeysPos. Key 0 builds no frame at all.
 */
namespace CANLib
{
    using InterfaceLib;
    using System.Collections.Generic;

    public class ODUCapacityConfigCmd : CANDeCommand
    {
        private readonly int _dataIndex = 4413;
        public ODUCapacityConfigCmd(List<IDeviceGroupCallback> iDevGroups, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        {
            // The groups are stored in the inherited DeviceGroups property, which
            // OnSettingHandlerInternal later enumerates.
            this.DeviceGroups = iDevGroups;
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        public override string GetUnitTxt()
        {
            return "%";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return protMeta.GetParamItemMeta((ushort)this._dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUVsODUCapRatioUplimitSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            List<IDeviceGroupCallback>.Enumerator deviceGroups = DeviceGroups.GetEnumerator();
            while (deviceGroups.MoveNext())
            {
                // Key 3 maps to 54 + 3 = 57. Every other nonzero key maps to 39 + key; for
                // example, key 1 gives 40 and key 4 gives 43.
                switch (sel)
                {
                    case 0:
                        // Here continue applies to the while loop, so key 0 skips every group and
                        // no frame is built.
                        continue;
                    case 3:
                        {
                            byte dataMeta = (byte)(54 + sel);
                            CANDeE5CmdProcessor.CreateByteFrame(deviceGroups.Current,
                                                                    CANDEAddress.CTRLBOARD_105_ADDRESS,
                                                                    CANDEControlCode.RS485_CMD_SETTING_ADDR,
                                                                    dataMeta, CANFrameHelper.DebugKeysPos);
                        }
                        break;
                    default:
                        {
                            byte dataMeta = (byte)(39 + sel);
                            CANDeE5CmdProcessor.CreateByteFrame(deviceGroups.Current,
                                                                    CANDEAddress.CTRLBOARD_105_ADDRESS,
                                                                    CANDEControlCode.RS485_CMD_SETTING_ADDR,
                                                                    dataMeta, CANFrameHelper.DebugKeysPos);
                        }
                        break;
                }
            }
        }
    }
}
