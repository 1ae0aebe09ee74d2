/*
 * Sets the target temperature on every unit of a given selection. GetOptions reads the parameter
 * metadata for index 0x7300 and builds the option list, 61 to 86 when the callback reports a
 * converted UI and 16 to 30 otherwise; OnSettingHandlerInternal turns the chosen option into
 * tenths of a degree and sends one word frame per unit. GetOptions has to run before a choice is
 * handled, since it fills _options and _paramItemMeta.
 */
using System;
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    public class IDUTempSettingCtrlCmd : CANDeCommand
    {
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;
        protected ParamItemMeta _paramItemMeta;
        protected Dictionary<int, string> _options;

        protected readonly int _dataIndex = 0x7300;

        public IDUTempSettingCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            : base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }

        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return string.Empty;
        }

        /// <summary>
        /// Uses the converter's unit when it is not empty, otherwise ℃; before GetOptions has
        /// stored metadata the result is empty.
        /// </summary>
        public override string GetUnitTxt()
        {
            if (_paramItemMeta != null)
            {
                if (_paramItemMeta.IXConvertor.GetUnit() != string.Empty)
                {
                    return _paramItemMeta.IXConvertor.GetUnit();
                }
                else
                {
                    return "℃";
                }
            }
            return string.Empty;
        }

        public override string GetCurrentCaption()
        {
            return string.Empty;
        }

        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            ParamItemMeta pim_TempSettings = protMeta.GetParamItemMeta((ushort)_dataIndex);
            _paramItemMeta = pim_TempSettings;
            if (_deCmdCallback.HasUIConverted())
            {
                _options = new Dictionary<int, string>();
                // Keys 0 to 25 map to 61 to 86, e.g. key 16 shows 77.
                for (int i = 0; i < 26; i++)
                {
                    _options.Add(i, (i+61).ToString());
                }
                return _options ;
            }
            else
            {
                _options = new Dictionary<int, string>();
                // Keys 0 to 14 map to 16 to 30, e.g. key 9 shows 25.
                for (int i = 0; i < 15; i++)
                {
                    _options.Add(i, (i + 16).ToString());
                }
                return _options;
            }
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("IDUSettingTemp");
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            if (_options != null)
            {
                // A selection of -1 means no option was chosen, and nothing is sent.
                if (sel!=-1)
                {
                    Dictionary<Device, IDeviceGroupCallback>.Enumerator enumidu = this._idusInfo.GetEnumerator();
                    while (enumidu.MoveNext())
                    {
                        ushort b = 0x00;
                        if (_deCmdCallback.HasUIConverted())
                        {
                            // Applies (value − 32) × 5/9 × 10, the Fahrenheit-to-Celsius
                            // conversion in tenths, rounding halves away from zero: 77 gives 250,
                            // and 61 gives 161.1, stored as 161.
                            b = (ushort)Math.Round((Convert.ToInt32(_options[sel]) - 32) * 5 / 9d * 10, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // The shown value is used directly in tenths, so 25 becomes 250.
                            b = (ushort)(Convert.ToInt16(_options[sel]) * 10);
                        }
                        // Each frame goes through the unit's own group callback, addressed by that
                        // unit's IpAddress.
                        CANDeE5CmdProcessor.CreateWordFrame(enumidu.Current.Value, enumidu.Current.Key.DevInfo.IpAddress, 0x73, b);
                    }
                }
            }
        }
    }
}
