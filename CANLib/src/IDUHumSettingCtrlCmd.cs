/*
 * Defines a command that offers the values 1 to 100 and writes the chosen one as a 16-bit word to
 * every indoor unit in a device-to-group map, using 0x71 and 0x15. GetOptions must run before the
 * setting handler because it fills _options, which the handler reads back. Until _options is
 * filled, the handler does nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// IDU设定温度(摄氏度)
    /// </summary>
    public class IDUHumSettingCtrlCmd : CANDeCommand
    {
        #region Private Members
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected ParamItemMeta _paramItemMeta;
        protected Dictionary<int, string> _options;
        protected readonly int _dataIndex = 28949;
        #endregion

        public IDUHumSettingCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        #region Override Methods
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return string.Empty;
        }
        public override string GetCurrentCaption()
        {
            return string.Empty;
        }
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // The parameter meta for index 28949 is kept in _paramItemMeta, but the option list
            // does not depend on it.
            ParamItemMeta paramItemMeta = protMeta.GetParamItemMeta((ushort)_dataIndex);
            _paramItemMeta = paramItemMeta;
            _options = new Dictionary<int, string>();
            // Each key equals its label, so key 25 has the label "25".
            for (int i = 1; i <= 100; i++)
            {
                _options.Add(i, i.ToString());
            }

            return _options;
        }
        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUSettingTemp");
        }
        protected override void OnSettingHandlerInternal(int sel)
        {
            // Stops when the options were never built or nothing is selected (-1). A key outside 1
            // to 100 is not in _options, so looking it up throws KeyNotFoundException.
            if (_options == null || sel == -1)
            {
                return;
            }
            foreach (var item in _idusInfo)
            {
                // Parses the label back to a number, so key 25 sends the word 25 to each device.
                UInt16 paramValue = (UInt16)Convert.ToUInt16(_options[sel]);
                CANDeE5CmdProcessor.CreateWordFrame(item.Value, item.Key.DevInfo.IpAddress, 0x71, paramValue, 0x15);
            }
        }
        #endregion
    }
}
