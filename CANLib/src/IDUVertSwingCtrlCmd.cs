/*
 * Sets vertical swing on every unit of a selection: the options are the first value field of
 * parameter 0x7102, and the chosen key is sent as a byte frame to each unit through its own group
 * callback.
 */
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    public class IDUVertSwingCtrlCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected readonly int _dataIndex = 0x7102;

        public IDUVertSwingCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return "";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            return protMeta.GetParamItemMeta((ushort)_dataIndex).ValueFields[0];
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("VertSwingSetting");
        }

        /// <summary>
        /// The chosen option key is sent as the byte value unchanged, with the same trailing
        /// argument for every unit, so each unit receives the key from the parameter's value field.
        /// </summary>
        protected override void OnSettingHandlerInternal(int sel)
        {
            Dictionary<Device, IDeviceGroupCallback>.Enumerator enumidu = this._idusInfo.GetEnumerator();
            while (enumidu.MoveNext())
            {
                CANDeE5CmdProcessor.CreateByteFrame(enumidu.Current.Value, enumidu.Current.Key.DevInfo.IpAddress, 0x71, (byte)sel, 0x02);
            }
        }
    }
}
