/*
 * Offers a fan speed choice for a set of IDUs and sends the chosen speed to each one as an E5
 * frame. GetOptions builds the choices from the protocol's value field, adds a super high entry
 * and records that entry's key. OnSettingHandlerInternal compares the selection against that key,
 * so options must be built before a selection is handled; until then the key is -1.
 */
using System.Collections.Generic;
using System.Windows;

using InterfaceLib;

namespace CANLib
{
    public class IDUFanSpeedCtrlCmd : CANDeCommand
    {
        #region data members
        /// <summary>
        /// Each Value is the callback through which frames for its Key device are sent.
        /// </summary>
        protected Dictionary<Device, IDeviceGroupCallback> _idusInfo;  //Key:设备，Value:此模式是否可用

        protected readonly int _dataIndex = 0x7101;
        protected int _superHighFanSpeedIndex = -1;
        protected int _cancelSuperHighFanSpeedIndex = -1; //保留
        #endregion

        #region Constructors
        public IDUFanSpeedCtrlCmd(Dictionary<Device, IDeviceGroupCallback> idusInfo, IDeCommandCallback deCmdCallback)
            :base(deCmdCallback)
        {
            _idusInfo = idusInfo;
        }
        #endregion

        #region overrides
        protected override string GetInitDispValue(IDeviceGroupCallback iDevGroupCallbackTmp)
        {
            return string.Empty;
        }

        /// <summary>
        /// Example: a value field with three entries makes the super high key 4. Dictionary.Add
        /// throws if an existing entry already uses Count + 1 as its key.
        /// </summary>
        protected override Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            ParamItemMeta paramItemMeta = protMeta.GetParamItemMeta((ushort)_dataIndex);
            Dictionary<int, string> retValue = new Dictionary<int, string>();
            foreach (var kvPair in paramItemMeta.ValueFields[0])
            {
                retValue.Add(kvPair.Key, kvPair.Value);
            }
            _superHighFanSpeedIndex = paramItemMeta.ValueFields[0].Count + 1;
            retValue.Add(paramItemMeta.ValueFields[0].Count + 1, CAN.DevCmdCallback.FindResource("SuperHighSpeed"));
            return retValue;
        }

        protected override string GetDlgCaption()
        {
            return CAN.DevCmdCallback.FindResource("FanSpeedSetting");
        }

        /// <summary>
        /// A selection of -1 sends nothing. The super high key sends a bool frame, and any other
        /// key is sent as a byte frame.
        /// </summary>
        protected override void OnSettingHandlerInternal(int sel)
        {
            foreach (var device in _idusInfo)
            {
                if (sel == -1)
                {
                    break;
                }

                if (sel == _superHighFanSpeedIndex)
                {
                    CANDeE5CmdProcessor.CreateBoolFrame(device.Value, device.Key.DevInfo.IpAddress, 0x6F, true, 1);
                }
                else
                {
                    CANDeE5CmdProcessor.CreateByteFrame(device.Value, device.Key.DevInfo.IpAddress, 0x71, (byte)sel, 1);
                }
            }
        }
        #endregion
    }
}
