/*
 * Offers refrigerant-reclaim options from metadata parameter 8534, plus an extra "Exit" entry with
 * key 255, for one device group. The chosen key becomes a byte code written to the 105 control
 * board. The device's current value is shown only when the debug mode given to the constructor is
 * 2.
 */
namespace CANLib
{
    using InterfaceLib;
    using System.Collections.Generic;
    public class ReclaimRefrigerantCmd : CANDeCommand
    {
        protected IDeviceGroupCallback _selDevGroup;
        private readonly int _dataIndex = 8534;
        protected int _currentDebugMode = -1;

        public ReclaimRefrigerantCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback,int currentDebugMode) : base(deCmdCallback)
        {
            this._selDevGroup = selDevGroup;
            this._currentDebugMode = currentDebugMode;
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // Any other mode shows the "NaN" resource text instead of reading parameter 8534 at
            // _masterAddr.
            if(this._currentDebugMode!=2)
                return CAN.DevCmdCallback.FindResource("NaN");
            return _selDevGroup.GetDispValue(_masterAddr, _dataIndex);

        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            var unitState = protMeta.GetParamItemMeta((ushort)_dataIndex);
            // The options are copied into a new dictionary, so adding key 255 leaves the
            // metadata's table untouched. A metadata key of 255 would make Add throw
            // ArgumentException.
            var result = new Dictionary<int, string>();
            foreach (var valueField in unitState.ValueFields[0])
            {
                result.Add(valueField.Key,
                           valueField.Value);
            }
            result.Add(255, CAN.DevCmdCallback.FindResource("Exit"));//additional finish button
            return result;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("RefregantCallbackModeSetting");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            

            // Key 0 builds nothing. Key 255 maps to 81, and any other key maps to 32 + key; for
            // example, key 2 gives 34.
            if (sel != 0)
            {
                byte dataMeta = 0;
                if (sel == 255)
                {
                    dataMeta = 81;
                }
                else
                {
                    dataMeta = (byte)(32 + sel);
                }

                CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANDEAddress.CTRLBOARD_105_ADDRESS,
                                                        CANDEControlCode.RS485_CMD_SETTING_ADDR, dataMeta,
                                                        CANFrameHelper.DebugKeysPos);
            }
        }
    }
}
