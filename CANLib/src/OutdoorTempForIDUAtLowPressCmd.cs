/*
 * Lets the user pick an option for metadata parameter 8402 for one device group. The chosen key is
 * written as a byte to the 105 control board, using the setting-address control code and
 * COMMON_ODUTEMPMODIFYVALUE as the final argument.
 */
namespace CANLib
{
	using InterfaceLib;
    using System.Collections.Generic;
	public class OutdoorTempForIDUAtLowPressCmd : CANDeCommand
	{
	    protected IDeviceGroupCallback _selDevGroup;
	    private readonly int _dataCrlIndex = 8402;
		public OutdoorTempForIDUAtLowPressCmd(IDeviceGroupCallback selDevGroup, IDeCommandCallback deCmdCallback) : base(deCmdCallback)
		{
	        this._selDevGroup = selDevGroup;
		}

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return protMeta.GetParamItemMeta((ushort)this._dataCrlIndex).ValueFields[0];
        }
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            // Reads the initial value for parameter 8402 from the selected group at the inherited
            // _masterAddr. The group argument passed in is ignored.
            return _selDevGroup.GetDispValue(_masterAddr, _dataCrlIndex);
        }

        

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("OutdoorTempAtLowPress");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            // Key 0 builds no frame. Any other key, for example 2, is written as that byte.
            if (sel != 0)
            {
                CANDeE5CmdProcessor.CreateByteFrame(_selDevGroup, CANDEAddress.CTRLBOARD_105_ADDRESS, CANDEControlCode.RS485_CMD_SETTING_ADDR,
                    (byte) sel,(byte)CANDEControlCode.COMMON_ODUTEMPMODIFYVALUE);
            }
        }
	}
}
