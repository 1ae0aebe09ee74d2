/*
 * Builds the options 1 to 100 locally, shown with "%", and sends the chosen number to every indoor
 * unit in the dictionary, each through its own group callback. A selection of 0 sends nothing, and
 * the initial display value is empty.
 */
using System;
using System.Collections.Generic;

using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// ÉèÖÃÊÒÄÚÏà¶Ôªª·¶Î§
    /// </summary>
    public class SetIndoorRelaHumidityCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;

        public SetIndoorRelaHumidityCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return String.Empty;
        }

        public override string GetUnitTxt()
        {
            return "%";
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            Dictionary<int, string> options = new Dictionary<int, string>();
            // Each key is also its label, e.g. key 45 is shown as "45". There is no key 0.
            for (int i = 1; i <= 100; i++)
            {
                options.Add(i, i.ToString());
            }

            return options;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IndoorRelaHum");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (KeyValuePair<Device, IDeviceGroupCallback> item in this._idusInfo)
            {
                // Checked per unit, so sel 0 skips them all and an empty dictionary sends nothing.
                if (sel != 0)
                {
                    // The value is sent as a single byte tagged USMALLINT; values from 1 to 100
                    // fit without wrapping.
                    CANDeE5CmdProcessor.CreateByteFrame(item.Value, item.Key.DevInfo.IpAddress, (byte)DataType.USMALLINT, (byte)sel, (byte)FlagBit.DEBUG_INDOOR_RELA_HUMIDITY);
                }
            }
        }
    }
}
