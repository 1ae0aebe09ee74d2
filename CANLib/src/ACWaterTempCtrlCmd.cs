using System;
using System.Collections.Generic;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// 商用热泵单模式加热出水温度设定: the floor heater water temperature command for the
    /// single-mode heating outlet water temperature, 0x732A (polled by ControlIDUsCmd).
    /// </summary>
    public class ACWaterTempCtrlCmd : FloorHeaterWaterTempCtrlCmd
    {
        protected readonly int _acDataIndex = 0x732A;

        public ACWaterTempCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo,
            IDeCommandCallback deCmdCallback)
            : base(idusInfo, deCmdCallback)
        {
        }

        /// <summary>
        /// Same temperature range; the unit text comes from this command's own parameter.
        /// </summary>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            Dictionary<int, string> options = base.GetOptions(protMeta);
            _paramItemMeta = protMeta.GetParamItemMeta((ushort)_acDataIndex);
            return options;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("ACWaterTemp") as string;
        }

        protected override void OnSettingHandlerInternal(int sel)
        {
            if (null == _options || -1 == sel)
            {
                return;
            }

            foreach (var item in _idusInfo)
            {
                ushort sendData = 0;
                if (_deCmdCallback.HasUIConverted())
                {
                    sendData = (ushort)(Math.Round((((Convert.ToInt32(_options[sel]) - 32) * 5) / 9.0) * 10, MidpointRounding.AwayFromZero));
                }
                else
                {
                    sendData = (ushort)(Convert.ToUInt16(_options[sel]) * 10);
                }
                // The word goes to the low byte of 0x732A in group 0x73.
                CANDeE5CmdProcessor.CreateWordFrame(item.Value, item.Key.DevInfo.IpAddress, 0x73, sendData, (byte)(_acDataIndex & 0xff));
            }
        }
    }
}
